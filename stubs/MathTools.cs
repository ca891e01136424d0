// Stand-in for the game engine's API (Vintagestory.API.MathTools): only the members the mod calls.
using System;

namespace Vintagestory.API.MathTools
{
    /// <summary>
    /// These are immutable records with value equality here, while the engine's BlockPos and Vec3d
    /// are mutable classes.
    /// </summary>
    public record BlockPos(int X, int Y, int Z);

    public record Vec3i(int X, int Y, int Z);

    public record Vec3d(double X, double Y, double Z);

    public class BlockFacing
    {
        public static readonly BlockFacing NORTH = new BlockFacing("north", new Vec3i(0, 0, -1));
        public static readonly BlockFacing EAST = new BlockFacing("east", new Vec3i(1, 0, 0));
        public static readonly BlockFacing SOUTH = new BlockFacing("south", new Vec3i(0, 0, 1));
        public static readonly BlockFacing WEST = new BlockFacing("west", new Vec3i(-1, 0, 0));
        public static readonly BlockFacing UP = new BlockFacing("up", new Vec3i(0, 1, 0));
        public static readonly BlockFacing DOWN = new BlockFacing("down", new Vec3i(0, -1, 0));
        public static readonly BlockFacing[] ALLFACES = { NORTH, EAST, SOUTH, WEST, UP, DOWN };

        public string Code { get; }
        public Vec3i Normali { get; }

        private BlockFacing(string code, Vec3i normali)
        {
            Code = code;
            Normali = normali;
        }

        public static BlockFacing FromCode(string code)
        {
            return Array.Find(ALLFACES, facing => facing.Code == code);
        }
    }
}
