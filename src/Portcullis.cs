/*
 * A portcullis structure with the default vertical-only layout, so each grid cell other than the
 * main one gets a vertical helper named from spacerBlockName. Placement needs an upward face and
 * free space, and then puts down the closed model variant, whose base OnBlockPlaced adds the
 * helpers. A helper passes clicks and removals on to the main block, and clicks on the main block
 * go to its PortcullisEntity.
 */
using gates.src.blockentity;
using gates.src.model;
using gates.src.util;
using medievalexpansion.src.util;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace gates.src.block
{
    public class Portcullis : AbstractMultiBlock
    {

        #region get from json
        
        /// <summary>
        /// Reads a single spacerBlockName attribute for the vertical helpers.
        /// </summary>
        protected override string SpacerBlockNameVertical()
        {
            return Attributes["spacerBlockName"].AsString();
        }
        
        #endregion

        /// <summary>
        /// No behavior check comes first; the method returns true in every case, so the click
        /// counts as handled.
        /// </summary>
        public override bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel)
        {
            if (Code.ToString() == ModelBlock().Code.ToString())
            {
                GetBlockEntityOfInteraction<PortcullisEntity>(blockSel.Position, world)?.OnBlockInteract();
            }
            else
            {
                // For a helper, the main block is looked up and a copy of the selection pointing
                // at it is forwarded, which makes the main block handle the click.
                var availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
                var pos = DefineStartPosition(blockSel.Position, availableBlocks, ModelBlock());
                var clonedBlockSel = blockSel.Clone();
                clonedBlockSel.Position = pos;
                var block = GetBlock<Portcullis>(pos, world);
                // No main block was found when the start position is still the clicked helper.
                if (!pos.Equals(blockSel.Position)) block?.OnBlockInteractStart(world, byPlayer, clonedBlockSel);
            }
            return true;
        }

        /// <summary>
        /// Same placement rules as the other gates: top face only, free space by FieldsToCheck and
        /// RowsToCheck in the suggested facing, and then the closed model variant.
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
        /// Removing a helper is turned into removal of the main block at its start position, which
        /// clears the rest of the structure. When the start holds no Portcullis, nothing more
        /// happens.
        /// </summary>
        public override void OnBlockRemoved(IWorldAccessor world, BlockPos blockPos)
        {
            base.OnBlockRemoved(world, blockPos);
            if (Code.ToString() != ModelBlock().Code.ToString())
            {
                var availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
                var posStart = DefineStartPosition(blockPos, availableBlocks, ModelBlock());
                var block = GetBlock<Portcullis>(posStart, world);
                if (block != null)
                {
                    block.OnBlockRemoved(world, posStart);
                }
            }
        }
    }
}
