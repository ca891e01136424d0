/*
 * Builds a SpacerHelper with every property copied from the arguments, giving one offset cell of a
 * multiblock.
 */
using gates.src.model;
using Vintagestory.API.Common;

namespace gates.src.util
{
    public static class SpacerHelperFactory
    {
        public static SpacerHelper CreateSpacerHelper(int field, int row, string name, OrientationEnum orientation, Block block)
        {
            return new SpacerHelper { Field = field, Row = row, Name = name, Orientation = orientation, Block = block };
        }
    }
}
