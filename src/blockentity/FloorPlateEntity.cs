using gates.src.block;
using medievalexpansion.src.util;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace gates.src.blockentity
{
    public class FloorPlateEntity : BlockEntity
    {
        /// <summary>
        /// An entity on the plate opens the closed gate, portcullis or drawbridge next to the plate on
        /// its side, through the main block's entity as a click would. An opened one stays opened.
        /// </summary>
        public void OnEntityCollide(Entity entity)
        {
            IBlockAccessor blockAccessor = Api.World.BlockAccessor;
            FloorPlate plate = blockAccessor.GetBlock(Pos) as FloorPlate;
            BlockPos pos = BlockPosCalculator.GetLeftToRightPositionHorizontal(0, 1, plate.GetDirection(), Pos);
            if (!(blockAccessor.GetBlock(pos) is AbstractMultiBlock part)) return;
            BlockPos startPos = part.FindStartPositionOfMultiblockByPos(pos);
            AbstractMultiBlock main = blockAccessor.GetBlock(startPos) as AbstractMultiBlock;
            if (main.Variant["state"] != main.GetOpenedStateString())
            {
                (blockAccessor.GetBlockEntity(startPos) as AbstractMultiBlockEntity)?.OnBlockInteract();
            }
        }
    }
}
