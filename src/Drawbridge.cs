/*
 * A drawbridge structure that supports both orientations: row 0 of the grid gets horizontal
 * helpers, and each later row gets both vertical and horizontal ones. Placement sets down only the
 * closed model variant after a free-space check. Clicks and removals on a helper are routed to the
 * main block found through DefineStartPosition. A click on the main block goes to its
 * DrawbridgeEntity.
 */
using gates.src.blockentity;
using gates.src.model;
using gates.src.util;
using medievalexpansion.src.util;
using System.Collections.Generic;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace gates.src.block
{
    public class Drawbridge : AbstractMultiBlock
    {

        #region get from json

        public override List<OrientationEnum> GetSupportedOrientations()
        {
            return new List<OrientationEnum> { OrientationEnum.VERTICAL, OrientationEnum.HORIZONTAL };
        }

        #endregion

        /// <summary>
        /// Accepted only on an upward face. The first suggested horizontal facing drives both the
        /// free-space check and the orientation variant. The new block is the closed model variant
        /// at the selected position, and the base OnBlockPlaced lays out its helpers.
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
                AssetLocation newBlockCode = CodeWithVariants(new Dictionary<string, string>{
                        {"horizontalorientation",facing.Code },{ "block","model"},{"state","closed"}
                    });

                Block blockToPlace = blockAccessor.GetBlock(newBlockCode);
                blockAccessor.SetBlock(blockToPlace.BlockId, blockSel.Position);
                return true;
            }
        }

        public override bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel)
        {
            // When a behavior handled the click, the click still counts as consumed and the
            // drawbridge logic is skipped.
            if (!DoesBehaviorAllow(world, byPlayer, blockSel)) return true;
            if (Code.ToString() == ModelBlock().Code.ToString())
            {
                GetBlockEntityOfInteraction<DrawbridgeEntity>(blockSel.Position, world)?.OnBlockInteract();
            }
            else
            {
                // For a helper, the selection is cloned and moved to the main block so the
                // forwarded call sees the model's position; that call runs the behavior check
                // again, this time on the main block.
                List<SpacerHelper> availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
                BlockPos pos = DefineStartPosition(blockSel.Position, availableBlocks, ModelBlock());
                BlockSelection clonedBlockSel = blockSel.Clone();
                clonedBlockSel.Position = pos;
                Block block = GetBlock<Drawbridge>(pos, world);
                // No main block was found when the start position is still the clicked helper.
                if (!pos.Equals(blockSel.Position)) block?.OnBlockInteractStart(world, byPlayer, clonedBlockSel);
            }
            return true;
        }

        /// <summary>
        /// Removing a helper removes the main block through that block's own OnBlockRemoved, which
        /// in turn clears every helper. When no Drawbridge sits at the start position, nothing more
        /// happens.
        /// </summary>
        public override void OnBlockRemoved(IWorldAccessor world, BlockPos blockPos)
        {
            base.OnBlockRemoved(world, blockPos);
            if (Code.ToString() != ModelBlock().Code.ToString())
            {
                List<SpacerHelper> availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
                BlockPos posStart = DefineStartPosition(blockPos, availableBlocks, ModelBlock());
                Drawbridge block = GetBlock<Drawbridge>(posStart, world);
                if (block != null)
                {
                    block.OnBlockRemoved(world, posStart);
                }
            }
        }
    }
}
