/*
 * Plate block that can be placed only on top of another block and that hands entity collisions to
 * its FloorPlateEntity on the server; its facing comes from the horizontalorientation variant.
 */
using gates.src.blockentity;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace gates.src.block
{
    public class FloorPlate : Block
    {
        public BlockFacing GetDirection()
        {
            return BlockFacing.FromCode(Variant["horizontalorientation"]);
        }

        /// <summary>
        /// Rejects any face but the top one, then falls back to normal placement.
        /// </summary>
        public override bool TryPlaceBlock(IWorldAccessor world, IPlayer byPlayer, ItemStack itemstack, BlockSelection blockSel, ref string failureCode)
        {
            if (blockSel == null || blockSel.Position == null || blockSel.Face != BlockFacing.UP) return false;
            return base.TryPlaceBlock(world, byPlayer, itemstack, blockSel, ref failureCode);
        }

        public override void OnEntityCollide(IWorldAccessor world, Entity entity, BlockPos pos, BlockFacing facing, Vec3d collideSpeed, bool isImpact)
        {
            base.OnEntityCollide(world, entity, pos, facing, collideSpeed, isImpact);
            FloorPlateEntity plateEntity = world.BlockAccessor.GetBlockEntity(pos) as FloorPlateEntity;
            // Collisions on the client, or at a position without a FloorPlateEntity, stop after
            // the base handling.
            if (world.Side == EnumAppSide.Client || plateEntity == null) return;
            plateEntity.OnEntityCollide(entity);
        }

    }
}
