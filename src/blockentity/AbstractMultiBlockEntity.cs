using gates.src.block;
using gates.src.model;
using medievalexpansion.src.util;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace gates.src.blockentity
{
    /// <summary>
    /// Entity of a multiblock's main block. It switches every part of the structure between closed
    /// and opened at once; the parts are exchanged, not set, so that this entity stays.
    /// </summary>
    public abstract class AbstractMultiBlockEntity : BlockEntity
    {
        /// <summary>
        /// An opened structure closes, any other opens. Every cell of the grid goes to the new state,
        /// so that all parts keep one state and each spacer can still find the main block.
        /// </summary>
        public virtual void OnBlockInteract()
        {
            IBlockAccessor blockAccessor = Api.World.BlockAccessor;
            AbstractMultiBlock block = blockAccessor.GetBlock(Pos) as AbstractMultiBlock;
            string state = block.Variant["state"] == block.GetOpenedStateString() ? "closed" : block.GetOpenedStateString();
            BlockFacing facing = BlockFacing.FromCode(block.LastCodePart());
            foreach (OrientationEnum orientation in block.GetSupportedOrientations())
            {
                for (int row = 0; row <= block.LastrowIndex(); row++)
                {
                    for (int field = 0; field <= block.LastFieldIndex(); field++)
                    {
                        BlockPos pos = orientation == OrientationEnum.HORIZONTAL
                            ? BlockPosCalculator.GetLeftToRightPositionHorizontal(field, row, facing, Pos)
                            : BlockPosCalculator.GetLeftToRightPositionVertical(field, row, facing, Pos);
                        Block part = blockAccessor.GetBlock(pos);
                        blockAccessor.ExchangeBlock(blockAccessor.GetBlock(part.CodeWithVariant("state", state)).Id, pos);
                    }
                }
            }
        }
    }
}
