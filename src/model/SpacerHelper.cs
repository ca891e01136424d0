using Vintagestory.API.Common;

namespace gates.src.model
{
    /// <summary>
    /// One spacer cell of a multiblock: its field and row offset from the main block, its name, its
    /// orientation and the block that goes there.
    /// </summary>
    public class SpacerHelper
    {
        public int Field { get; set; }
        public int Row { get; set; }
        public string Name { get; set; }
        public OrientationEnum Orientation { get; set; }
        public Block Block { get; set; }
    }
}
