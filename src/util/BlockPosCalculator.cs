using Vintagestory.API.MathTools;

namespace medievalexpansion.src.util
{
    /// <summary>
    /// Grid positions relative to a block's facing. Fields run left to right as seen by a player
    /// standing on the facing side (facing south: toward +X); vertical rows go up, horizontal rows go
    /// out along the facing. Negative offsets step back.
    /// </summary>
    public static class BlockPosCalculator
    {
        public static BlockPos GetLeftToRightPositionVertical(int field, int row, BlockFacing facing, BlockPos pos)
        {
            return GetLeftToRightPositionVerticalAndHorizontal(field, row, 0, facing, pos);
        }

        public static BlockPos GetLeftToRightPositionHorizontal(int field, int row, BlockFacing facing, BlockPos pos)
        {
            return GetLeftToRightPositionVerticalAndHorizontal(field, 0, row, facing, pos);
        }

        public static BlockPos GetLeftToRightPositionVerticalAndHorizontal(int field, int rowUp, int rowOut, BlockFacing facing, BlockPos pos)
        {
            // To the player's right is the facing turned a quarter counterclockwise: (z, -x).
            Vec3i normal = facing.Normali;
            return new BlockPos(pos.X + normal.Z * field + normal.X * rowOut, pos.Y + rowUp, pos.Z - normal.X * field + normal.Z * rowOut);
        }
    }
}
