/*
 * A gate structure with only vertical helpers, so every grid cell except the main block's cell
 * holds one helper named from the spacerBlockName attribute. Placement checks free space and sets
 * down the closed model variant, which the base class then fills out with helpers. Clicking or
 * removing a helper is passed to the main block, and a click on the main block reaches its
 * GateEntity.
 */
using gates.src.blockentity;
using gates.src.model;
using gates.src.util;
using medievalexpansion.src.util;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace gates.src.block
{
    public class Gate : AbstractMultiBlock
    {
        /// <summary>
        /// Gates read a single spacerBlockName attribute in place of spacerBlockNameVertical.
        /// </summary>
        protected override string SpacerBlockNameVertical()
        {
            return Attributes["spacerBlockName"].AsString();
        }
        /// <summary>
        /// Unlike Drawbridge, no behavior check runs first; the click is always reported as
        /// handled.
        /// </summary>
        public override bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel)
        {
            if (Code.ToString() == ModelBlock().Code.ToString())
            {
                GetBlockEntityOfInteraction<GateEntity>(blockSel.Position, world)?.OnBlockInteract();
            }
            else
            {
                // For a helper, the selection is cloned with the main block's position before
                // forwarding, so the forwarded call takes the model branch.
                var availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
                var pos = DefineStartPosition(blockSel.Position, availableBlocks, ModelBlock());
                var clonedBlockSel = blockSel.Clone();
                clonedBlockSel.Position = pos;
                var block = GetBlock<Gate>(pos, world);
                // No main block was found when the start position is still the clicked helper.
                if (!pos.Equals(blockSel.Position)) block?.OnBlockInteractStart(world, byPlayer, clonedBlockSel);
            }
            return true;
        }

        /// <summary>
        /// Requires an upward face; the first suggested horizontal facing sets both the area
        /// checked and the orientation of the closed model variant placed at the selected position.
        /// </summary>
        public override bool TryPlaceBlock(IWorldAccessor world, IPlayer byPlayer, ItemStack itemstack, BlockSelection blockSel, ref string failureCode)
        {
            IBlockAccessor blockAccessor = world.BlockAccessor;
            if (blockSel == null || blockSel.Position == null || blockSel.Face != BlockFacing.UP)
            { return false; }

            BlockFacing facing = Block.SuggestedHVOrientation(byPlayer, blockSel)[0];
            if (!BlockPositionsAvailable(FieldsToCheck(), RowsToCheck(), facing, blockSel.Position, world))
            {
                return false;
            }
            else
            {
                AssetLocation newBlockCode = CodeWithVariants(new System.Collections.Generic.Dictionary<string, string>{
                        {"horizontalorientation",facing.Code },{ "block","model"},{"state","closed"}
                    });

                Block blockToPlace = blockAccessor.GetBlock(newBlockCode);
                blockAccessor.SetBlock(blockToPlace.BlockId, blockSel.Position);
                return true;
            }
        }

        /// <summary>
        /// A removed helper triggers removal of the main block, which in turn clears every helper.
        /// The null check stops the chain when no Gate is at the start position.
        /// </summary>
        public override void OnBlockRemoved(IWorldAccessor world, BlockPos blockPos)
        {
            base.OnBlockRemoved(world, blockPos);
            if (Code.ToString() != ModelBlock().Code.ToString())
            {
                var availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
                var posStart = DefineStartPosition(blockPos, availableBlocks, ModelBlock());
                var block = GetBlock<Gate>(posStart, world);
                if (block != null)
                {
                    block.OnBlockRemoved(world, posStart);
                }
            }
        }
    }
}
