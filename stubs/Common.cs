// Stand-in for the game engine's API (Vintagestory.API.Common): only the members the mod calls.
using System;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public enum EnumAppSide { Server, Client }

    public static class EnumAppSideExtensions
    {
        public static bool IsServer(this EnumAppSide side) => side == EnumAppSide.Server;
    }

    public enum EnumHandling { PassThrough, PreventDefault }

    public interface ICoreAPI
    {
        IWorldAccessor World { get; }
        void RegisterBlockClass(string blockClassName, Type blockType);
        void RegisterBlockEntityClass(string className, Type blockEntityType);
    }

    public interface IWorldAccessor
    {
        EnumAppSide Side { get; }
        IBlockAccessor BlockAccessor { get; }
    }

    public interface IBlockAccessor
    {
        Block GetBlock(BlockPos pos);
        Block GetBlock(AssetLocation code);
        BlockEntity GetBlockEntity(BlockPos pos);
        void SetBlock(int blockId, BlockPos pos);
        void ExchangeBlock(int blockId, BlockPos pos);
        void SpawnBlockEntity(string classname, BlockPos pos);
        void RemoveBlockEntity(BlockPos pos);
        void WalkBlocks(BlockPos minPos, BlockPos maxPos, Action<Block, BlockPos> onBlock, bool centerOrder = false);
    }

    public interface IPlayer
    {
        Entity Entity { get; }
    }

    public abstract class ModSystem
    {
        public virtual void Start(ICoreAPI api)
        {
        }
    }

    /// <summary>
    /// The engine's BlockEntity also has Initialize and save and load hooks; here it holds only Api
    /// and Pos.
    /// </summary>
    public class BlockEntity
    {
        public ICoreAPI Api;
        public BlockPos Pos;
    }

    public abstract class BlockBehavior
    {
        public virtual bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel, ref EnumHandling handling)
        {
            return false;
        }
    }

    public class BlockSelection
    {
        public BlockPos Position;
        public BlockFacing Face;

        public BlockSelection Clone() => (BlockSelection)MemberwiseClone();
    }

    public class ItemStack
    {
    }

    public class AssetLocation
    {
        public string Domain;
        public string Path;

        /// <summary>A code "domain:path"; without a domain it is "game".</summary>
        public AssetLocation(string code)
        {
            int colon = code.IndexOf(':');
            Domain = colon < 0 ? "game" : code.Substring(0, colon);
            Path = code.Substring(colon + 1);
        }

        public override string ToString() => Domain + ":" + Path;
    }
}
