/*
 * Builds and tears down a structure of several blocks around one main block, the variant whose
 * "block" variant is "model", with the other cells filled by helper variants of the same block
 * code. GenerateSpacerList turns the grid size from the JSON attributes into field and row
 * offsets. On the server, OnBlockPlaced puts a helper at each offset from the main block, using
 * the facing in the model code. From any helper, DefineStartPosition runs the offsets backwards to
 * find the main block, and the subclasses here use that to forward clicks and removals.
 * OnBlockRemoved on the main block then clears it and every helper, while BlockPositionsAvailable
 * is the free-space check run before placing.
 */
using gates.src.model;
using gates.src.util;
using medievalexpansion.src.util;
using System;
using System.Collections.Generic;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace gates.src.block
{
    public abstract class AbstractMultiBlock : Block
    {

        #region get from json

        /// <summary>
        /// Highest field index of the grid, read from the JSON attributes; GenerateSpacerList loops
        /// from 0 up to and including it.
        /// </summary>
        public virtual int LastFieldIndex()
        {
            return Attributes["lastFieldIndex"].AsInt();
        }

        /// <summary>
        /// Highest row index of the grid; like LastFieldIndex, it is inclusive.
        /// </summary>
        public virtual int LastrowIndex()
        {
            return Attributes["lastrowIndex"].AsInt();
        }

        /// <summary>
        /// Row count for the free-space check at placement, read separately from LastrowIndex.
        /// </summary>
        protected virtual int RowsToCheck()
        {
            return Attributes["rowsToCheck"].AsInt();
        }

        protected virtual int FieldsToCheck()
        {
            return Attributes["fieldsToCheck"].AsInt();
        }

        /// <summary>
        /// This block's code with "block" set to "model" and its other variants kept, so comparing
        /// its code with Code tells whether this instance is the main block.
        /// </summary>
        protected virtual Block ModelBlock()
        {
            return api.World.BlockAccessor.GetBlock(CodeWithVariant("block", "model"));
        }

        protected virtual string SpacerBlockNameHorizontal()
        {
            return Attributes["spacerBlockNameHorizontal"].AsString();
        }

        protected virtual string SpacerBlockNameVertical()
        {
            return Attributes["spacerBlockNameVertical"].AsString();
        }

        /// <summary>
        /// Returns null when the block at the position is not a T, and callers treat that null as
        /// the point to stop forwarding.
        /// </summary>
        protected virtual T GetBlock<T>(BlockPos blockPos, IWorldAccessor world) where T : Block
        {
            return world.BlockAccessor.GetBlock(blockPos) as T;
        }

        protected virtual T GetBlockEntityOfInteraction<T>(BlockPos blockPos, IWorldAccessor world) where T : BlockEntity
        {
            return world.BlockAccessor.GetBlockEntity(blockPos) as T;
        }

        /// <summary>
        /// Resolves a helper variant of this block's code; here the generator value does not change
        /// the result, but an override can use it.
        /// </summary>
        protected virtual Block CloneBlockByBlocktype(string blocktype, SpacerGeneratorEnum generator)
        {
            return api.World.BlockAccessor.GetBlock(CodeWithVariant("block", blocktype));
        }
        

        /// <summary>
        /// Vertical only by default. Supporting both orientations changes the footprint check and
        /// also which rows get vertical helpers.
        /// </summary>
        public virtual List<OrientationEnum> GetSupportedOrientations()
        {
            return new List<OrientationEnum> { OrientationEnum.VERTICAL };
        }

        #endregion

        protected List<OrientationEnum> SupportedOrientation
        {
            get
            {
                return GetSupportedOrientations();
            }
        }

        /// <summary>
        /// Returns false if any non-air block (Id not 0) lies in the box from the selected position
        /// to the far corner. The corner offsets are fields-1 and rows-1 because the selected cell
        /// is itself the first field and row, so 3 fields and 2 rows give offsets 2 and 1. If no
        /// orientation is supported, only the selected position is checked.
        /// </summary>
        protected bool BlockPositionsAvailable(int fields, int rows, BlockFacing facing, BlockPos selectedPos, IWorldAccessor world)
        {
            bool available = true;
            var blockPosEnd = selectedPos;

            if (SupportedOrientation.Contains(OrientationEnum.VERTICAL) && SupportedOrientation.Contains(OrientationEnum.HORIZONTAL)){
                // With both orientations, the row offset is passed twice to the combined
                // calculator.
                blockPosEnd = BlockPosCalculator.GetLeftToRightPositionVerticalAndHorizontal(fields - 1, rows - 1, rows - 1, facing, selectedPos);
            }else if (SupportedOrientation.Contains(OrientationEnum.VERTICAL)){
                blockPosEnd = BlockPosCalculator.GetLeftToRightPositionVertical(fields - 1, rows - 1, facing, selectedPos);
            }else if (SupportedOrientation.Contains(OrientationEnum.HORIZONTAL)){
                blockPosEnd = BlockPosCalculator.GetLeftToRightPositionHorizontal(fields - 1, rows - 1, facing, selectedPos);
            }
            world.BlockAccessor.WalkBlocks(selectedPos, blockPosEnd, (block, position) =>
            {
                if (block.Id != 0)
                {
                    available = false;
                }
            }, false);
            return available;
        }

        /// <summary>
        /// Creates one helper per grid cell except the main block's cell at row 0, field 0. With
        /// NONE no Block is resolved and every helper's Block is null; any other generator resolves
        /// one per helper.
        /// </summary>
        protected List<SpacerHelper> GenerateSpacerList(SpacerGeneratorEnum withBlock = SpacerGeneratorEnum.NONE)
        {
            int index = 0;
            List<SpacerHelper> SpacerHelpers = new List<SpacerHelper>();
            for (int rows = 0; rows <= LastrowIndex(); rows++)
            {
                for (int fields = 0; fields <= LastFieldIndex(); fields++)
                {
                    if (rows == 0 && fields == 0)
                    {
                        // The skipped cell still advances index, so name suffixes follow row-major
                        // cell order. With LastFieldIndex 1 and LastrowIndex 1, cells (0,1), (1,0)
                        // and (1,1) get suffixes 1, 2 and 3.
                        index++;
                        continue;
                    }
                    if(SupportedOrientation.Contains(OrientationEnum.VERTICAL)){
                        int firstVerticalRow = 0;
                        // When both orientations are supported, row 0 gets only a horizontal
                        // helper and vertical helpers start at row 1, so a cell can then hold two
                        // helpers with the same field and row.
                        if (SupportedOrientation.Count == 2) firstVerticalRow = 1;
                        if (rows >= firstVerticalRow) {
                            SpacerHelpers.Add(SpacerHelperFactory.CreateSpacerHelper(fields, rows, SpacerBlockNameVertical() + index, OrientationEnum.VERTICAL, withBlock != SpacerGeneratorEnum.NONE ? CloneBlockByBlocktype(SpacerBlockNameVertical(), withBlock) : null));
                        }
                    }
                    if(SupportedOrientation.Contains(OrientationEnum.HORIZONTAL)) {
                        SpacerHelpers.Add(SpacerHelperFactory.CreateSpacerHelper(fields, rows, SpacerBlockNameHorizontal() + index, OrientationEnum.HORIZONTAL, withBlock != SpacerGeneratorEnum.NONE ? CloneBlockByBlocktype(SpacerBlockNameHorizontal(), withBlock) : null));
                    }
                    index++;
                }
            }
            return SpacerHelpers;
        }

        /// <summary>
        /// Finds the main block position from any cell. Each helper offset is applied in reverse
        /// from pos, and the first candidate holding a block with exactly startBlock's code wins; a
        /// helper at field 2, row 1 checks field -2, row -1. The match compares full codes, so
        /// orientation and other variants must agree. If nothing matches, pos itself is returned,
        /// which callers read as no main block found.
        /// </summary>
        protected BlockPos DefineStartPosition(BlockPos pos, List<SpacerHelper> availableBlocks, Block startBlock)
        {
            BlockFacing facing = BlockFacing.FromCode(startBlock.LastCodePart());
            BlockPos result = pos;
            // A block that already has startBlock's code is the main block, so its own position is
            // the start.
            if (Code.ToString() == startBlock.Code.ToString()) return result;
            
            foreach (SpacerHelper spacerHelper in availableBlocks)
            {
                BlockPos candidatePos;
                if (spacerHelper.Orientation == OrientationEnum.HORIZONTAL)
                {
                    candidatePos = BlockPosCalculator.GetLeftToRightPositionHorizontal(-1 * spacerHelper.Field, -1 * spacerHelper.Row, facing, pos);
                }
                else
                {
                    candidatePos = BlockPosCalculator.GetLeftToRightPositionVertical(-1 * spacerHelper.Field, -1 * spacerHelper.Row, facing, pos);
                }

                Block block = api.World.BlockAccessor.GetBlock(candidatePos);
                if (block.Code.ToString() == startBlock.Code.ToString())
                {
                    result = candidatePos;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets air at every helper's offset from the start position, picking the horizontal or
        /// vertical calculator to match how that helper was placed.
        /// </summary>
        protected void RemoveHelperBlocks(BlockFacing facing, BlockPos blockPosStart, IWorldAccessor world, List<SpacerHelper> blocksToCheck)
        {
            blocksToCheck.ForEach(helper =>
            {
                BlockPos helperPos;
                if (helper.Orientation == OrientationEnum.HORIZONTAL)
                {
                    helperPos = BlockPosCalculator.GetLeftToRightPositionHorizontal(helper.Field, helper.Row, facing, blockPosStart);
                }
                else
                {
                    helperPos = BlockPosCalculator.GetLeftToRightPositionVertical(helper.Field, helper.Row, facing, blockPosStart);
                }
                world.BlockAccessor.SetBlock(0, helperPos);
            });
        }

        #region BlockHandling

        /// <summary>
        /// Only the model variant spreads helpers, and only on the server, so placing a helper
        /// variant does nothing extra. The facing comes from the last part of the model code, so
        /// helpers follow the orientation the main block was placed with.
        /// </summary>
        public override void OnBlockPlaced(IWorldAccessor world, BlockPos blockPos, ItemStack byItemStack = null)
        {
            base.OnBlockPlaced(world, blockPos, byItemStack);
            if (world.Side.IsServer())
            {
                if (Code.ToString() == ModelBlock().Code.ToString())
                {
                    BlockFacing facing = BlockFacing.FromCode(ModelBlock().LastCodePart());
                    List<SpacerHelper> SpacerHelpers = GenerateSpacerList(SpacerGeneratorEnum.CLONE);
                    SpacerHelpers.ForEach(spacerHelper =>
                    {
                        if (spacerHelper.Orientation == OrientationEnum.VERTICAL)
                        {
                            PlaceBlockVertical(spacerHelper.Block, spacerHelper.Field, spacerHelper.Row, facing, blockPos, world);
                        }
                        else if (spacerHelper.Orientation == OrientationEnum.HORIZONTAL)
                        {
                            PlaceBlockHorizontal(spacerHelper.Block, spacerHelper.Field, spacerHelper.Row, facing, blockPos, world);
                        }
                    });
                    SpacerHelpers.Clear();
                }
            }
        }


        /// <summary>
        /// Runs on either side. For the main block, DefineStartPosition returns blockPos unchanged;
        /// the cell at field 0, row 0 from it is set to air, then every helper offset is cleared
        /// too. Helper variants do nothing here, and the subclasses forward them to the main block.
        /// </summary>
        public override void OnBlockRemoved(IWorldAccessor world, BlockPos blockPos)
        {
            base.OnBlockRemoved(world, blockPos);
            if (Code.ToString() == ModelBlock().Code.ToString())
            {
                BlockFacing facing = BlockFacing.FromCode(ModelBlock().LastCodePart());
                List<SpacerHelper> availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
                BlockPos blockPosStart = DefineStartPosition(blockPos, availableBlocks, ModelBlock());
                BlockPos pos = BlockPosCalculator.GetLeftToRightPositionVertical(0, 0, facing, blockPosStart);
                world.BlockAccessor.SetBlock(0, pos);
                RemoveHelperBlocks(facing, blockPosStart, world, availableBlocks);
            }
        }

        /// <summary>
        /// block must not be null, which holds for helpers generated with CLONE as OnBlockPlaced
        /// does.
        /// </summary>
        protected void PlaceBlockHorizontal(Block block, int addField, int addRow, BlockFacing facing, BlockPos blockPos, IWorldAccessor world)
        {
            var newblockpos = BlockPosCalculator.GetLeftToRightPositionHorizontal(addField, addRow, facing, blockPos);
            world.BlockAccessor.SetBlock(block.Id, newblockpos);
        }

        protected void PlaceBlockVertical(Block block, int addField, int addRow, BlockFacing facing, BlockPos blockPos, IWorldAccessor world)
        {
            var newblockpos = BlockPosCalculator.GetLeftToRightPositionVertical(addField, addRow, facing, blockPos);
            world.BlockAccessor.SetBlock(block.Id, newblockpos);
        }

        #endregion BlockHandling

        /// <summary>
        /// Maps any cell of the structure to its main block position, returning pos itself when no
        /// main block is found.
        /// </summary>
        public BlockPos FindStartPositionOfMultiblockByPos(BlockPos pos)
        {
            List<SpacerHelper> availableBlocks = GenerateSpacerList(SpacerGeneratorEnum.VARIANT);
            return DefineStartPosition(pos, availableBlocks, ModelBlock());
        }

        /// <summary>
        /// Fixed state name "opened"; being virtual, a subclass can return another one.
        /// </summary>
        public virtual string GetOpenedStateString()
        {
            return "opened";
        }

        /// <summary>
        /// Calls each behavior's OnBlockInteractStart in turn and stops at the first one that
        /// reports anything other than PassThrough, returning false. The behaviors therefore
        /// already run during this check.
        /// </summary>
        protected virtual bool DoesBehaviorAllow(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel)
        {
            bool result = true;
            foreach (BlockBehavior behavior in BlockBehaviors)
            {
                EnumHandling handled = EnumHandling.PassThrough;
                behavior.OnBlockInteractStart(world, byPlayer, blockSel, ref handled);
                if (handled != EnumHandling.PassThrough)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        
    }
}
