// Stand-in for the game engine's server: an in-memory world that starts the mod, loads its blocktypes and
// calls the blocks as the engine does. No rendering, physics, networking, chunks or sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using JsonObject = Vintagestory.API.Datastructures.JsonObject;

namespace Stubs
{
    public class StandInServer : ICoreAPI, IWorldAccessor, IBlockAccessor
    {
        /// <summary>Every loaded block by id; id 0 is air.</summary>
        public readonly List<Block> Blocks = new List<Block> { new Block { Code = new AssetLocation("game:air") } };
        /// <summary>The id of every non-air block in the world.</summary>
        public readonly Dictionary<BlockPos, int> BlockIds = new Dictionary<BlockPos, int>();
        private readonly Dictionary<string, Block> blocksByCode = new Dictionary<string, Block>();
        private readonly Dictionary<string, Type> blockClasses = new Dictionary<string, Type>();
        private readonly Dictionary<string, Type> blockEntityClasses = new Dictionary<string, Type>();
        private readonly Dictionary<BlockPos, BlockEntity> blockEntities = new Dictionary<BlockPos, BlockEntity>();

        /// <summary>Starts the mod, then loads assets/&lt;domain&gt;/blocktypes/*.json through the classes it registered.</summary>
        public StandInServer(ModSystem mod, string assetsFolder)
        {
            // Only Start runs here. The engine also calls a mod's other start hooks, such as
            // StartServerSide.
            mod.Start(this);
            foreach (string domainFolder in Directory.GetDirectories(assetsFolder))
            {
                foreach (string file in Directory.GetFiles(Path.Combine(domainFolder, "blocktypes"), "*.json"))
                {
                    LoadBlockType(Path.GetFileName(domainFolder), JsonNode.Parse(File.ReadAllText(file)));
                }
            }
        }

        public IWorldAccessor World => this;
        public EnumAppSide Side => EnumAppSide.Server;
        public IBlockAccessor BlockAccessor => this;

        public void RegisterBlockClass(string blockClassName, Type blockType) => blockClasses[blockClassName] = blockType;

        public void RegisterBlockEntityClass(string className, Type blockEntityType) => blockEntityClasses[className] = blockEntityType;

        /// <summary>One block for each combination of the variant groups, values in group order.</summary>
        private void LoadBlockType(string domain, JsonNode blockType)
        {
            var variants = new List<OrderedDictionary<string, string>> { new OrderedDictionary<string, string>() };
            foreach (JsonNode group in blockType["variantgroups"]?.AsArray() ?? new JsonArray())
            {
                variants = variants.SelectMany(variant => group["states"].AsArray().Select(state =>
                    new OrderedDictionary<string, string>(variant) { { (string)group["code"], (string)state } })).ToList();
            }
            foreach (OrderedDictionary<string, string> variant in variants)
            {
                Block block = (Block)Activator.CreateInstance(blockType["class"] == null ? typeof(Block) : blockClasses[(string)blockType["class"]]);
                block.Id = Blocks.Count;
                block.Code = new AssetLocation(domain + ":" + (string)blockType["code"] + string.Concat(variant.Values.Select(value => "-" + value)));
                block.Variant = variant;
                block.Attributes = new JsonObject(blockType["attributes"]);
                block.EntityClass = (string)blockType["entityClass"] ?? ByType(blockType["entityClassByType"], block.Code.Path);
                block.OnLoaded(this);
                Blocks.Add(block);
                blocksByCode[block.Code.ToString()] = block;
            }
        }

        /// <summary>The value of the first key whose * wildcards match the code.</summary>
        private static string ByType(JsonNode byType, string code)
        {
            foreach (var (pattern, value) in byType?.AsObject() ?? new System.Text.Json.Nodes.JsonObject())
            {
                if (Regex.IsMatch(code, "^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$")) return (string)value;
            }
            return null;
        }

        public Block GetBlock(BlockPos pos) => Blocks[BlockIds.GetValueOrDefault(pos)];

        public Block GetBlock(AssetLocation code) => blocksByCode.GetValueOrDefault(code.ToString());

        public BlockEntity GetBlockEntity(BlockPos pos) => blockEntities.GetValueOrDefault(pos);

        /// <summary>Writes the block first, then calls the old block's OnBlockRemoved and the new one's OnBlockPlaced.</summary>
        public void SetBlock(int blockId, BlockPos pos)
        {
            Block oldBlock = GetBlock(pos);
            if (oldBlock.Id == blockId) return;
            ExchangeBlock(blockId, pos);
            oldBlock.OnBlockRemoved(this, pos);
            Blocks[blockId].OnBlockPlaced(this, pos);
        }

        /// <summary>Writes the block and calls nothing; the block entity stays.</summary>
        public void ExchangeBlock(int blockId, BlockPos pos)
        {
            if (blockId == 0) BlockIds.Remove(pos);
            else BlockIds[pos] = blockId;
        }

        public void SpawnBlockEntity(string classname, BlockPos pos)
        {
            // The engine calls Initialize on a new block entity; this stub only sets Api and Pos.
            // An unregistered class name throws KeyNotFoundException.
            BlockEntity blockEntity = (BlockEntity)Activator.CreateInstance(blockEntityClasses[classname]);
            blockEntity.Api = this;
            blockEntity.Pos = pos;
            blockEntities[pos] = blockEntity;
        }

        public void RemoveBlockEntity(BlockPos pos) => blockEntities.Remove(pos);

        /// <summary>
        /// centerOrder is ignored here. The engine walks outward from the centre when it is set.
        /// </summary>
        public void WalkBlocks(BlockPos minPos, BlockPos maxPos, Action<Block, BlockPos> onBlock, bool centerOrder = false)
        {
            for (int x = Math.Min(minPos.X, maxPos.X); x <= Math.Max(minPos.X, maxPos.X); x++)
            {
                for (int y = Math.Min(minPos.Y, maxPos.Y); y <= Math.Max(minPos.Y, maxPos.Y); y++)
                {
                    for (int z = Math.Min(minPos.Z, maxPos.Z); z <= Math.Max(minPos.Z, maxPos.Z); z++)
                    {
                        onBlock(GetBlock(new BlockPos(x, y, z)), new BlockPos(x, y, z));
                    }
                }
            }
        }
    }

    public class StandInPlayer : IPlayer
    {
        public Entity Entity { get; } = new Entity();
    }
}
