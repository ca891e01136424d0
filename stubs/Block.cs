// Stand-in for the game engine's API (Vintagestory.API.Common.Block): only the members the mod calls,
// with the engine's default behaviour for each, in memory.
using System;
using System.Collections.Generic;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public class Block
    {
        public int Id;
        public AssetLocation Code;
        public OrderedDictionary<string, string> Variant = new OrderedDictionary<string, string>();
        public JsonObject Attributes = new JsonObject(null);
        public BlockBehavior[] BlockBehaviors = new BlockBehavior[0];
        public string EntityClass;
        protected ICoreAPI api;

        public int BlockId => Id;

        public virtual void OnLoaded(ICoreAPI api)
        {
            this.api = api;
        }

        public string LastCodePart()
        {
            return Code.Path.Substring(Code.Path.LastIndexOf('-') + 1);
        }

        /// <summary>The same code with the values of the given variant groups replaced.</summary>
        public AssetLocation CodeWithVariants(Dictionary<string, string> valuesByGroup)
        {
            string[] parts = Code.Path.Split('-');
            int index = parts.Length - Variant.Count;
            foreach (string group in Variant.Keys)
            {
                if (valuesByGroup.TryGetValue(group, out string value)) parts[index] = value;
                index++;
            }
            return new AssetLocation(Code.Domain + ":" + string.Join("-", parts));
        }

        public AssetLocation CodeWithVariant(string group, string value)
        {
            return CodeWithVariants(new Dictionary<string, string> { { group, value } });
        }

        /// <summary>The horizontal side of the selected block that faces the player comes first.</summary>
        public static BlockFacing[] SuggestedHVOrientation(IPlayer byPlayer, BlockSelection blockSel)
        {
            double dx = byPlayer.Entity.Pos.X - (blockSel.Position.X + 0.5);
            double dz = byPlayer.Entity.Pos.Z - (blockSel.Position.Z + 0.5);
            if (Math.Abs(dx) > Math.Abs(dz)) return new[] { dx > 0 ? BlockFacing.EAST : BlockFacing.WEST };
            return new[] { dz > 0 ? BlockFacing.SOUTH : BlockFacing.NORTH };
        }

        /// <summary>
        /// Here only air can be built over and the itemstack is ignored. The engine also places
        /// over replaceable blocks such as tall grass.
        /// </summary>
        public virtual bool TryPlaceBlock(IWorldAccessor world, IPlayer byPlayer, ItemStack itemstack, BlockSelection blockSel, ref string failureCode)
        {
            if (world.BlockAccessor.GetBlock(blockSel.Position).Id != 0)
            {
                failureCode = "notreplaceable";
                return false;
            }
            world.BlockAccessor.SetBlock(Id, blockSel.Position);
            return true;
        }

        public virtual void OnBlockPlaced(IWorldAccessor world, BlockPos blockPos, ItemStack byItemStack = null)
        {
            if (EntityClass != null) world.BlockAccessor.SpawnBlockEntity(EntityClass, blockPos);
        }

        public virtual void OnBlockRemoved(IWorldAccessor world, BlockPos pos)
        {
            world.BlockAccessor.RemoveBlockEntity(pos);
        }

        /// <summary>
        /// This stub returns false without asking BlockBehaviors, while the engine's default runs
        /// the block's behaviours first.
        /// </summary>
        public virtual bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel)
        {
            return false;
        }

        public virtual void OnEntityCollide(IWorldAccessor world, Entity entity, BlockPos pos, BlockFacing facing, Vec3d collideSpeed, bool isImpact)
        {
        }
    }
}
