/*
 * Each test gets a fresh server and player, because xUnit creates a new instance for every test,
 * so no world carries over. Helpers place blocks with the player south of the origin, click or
 * step on a position, and read the states the structures are in. The tests pin down grid shape and
 * facing, switching every part at once, removing a whole structure from any part, room checks for
 * the drawbridge, behaviours that claim a click, and floor plates.
 */
using System;
using System.IO;
using System.Linq;
using gates.src;
using gates.src.block;
using gates.src.blockentity;
using Stubs;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Xunit;

namespace gates.tests
{
    /// <summary>
    /// The jobs of ../shared/JOBS.md, through the mod's ModSystem, its blocktype assets and the
    /// stand-in server, the way the example plays a player's actions.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Origin is one above y = 0, so rows 1 to 3 of an upright grid sit at y 1 to 3.
        /// </summary>
        private static readonly BlockPos Origin = new BlockPos(0, 1, 0);
        /// <summary>
        /// From (0,1,8) to the centre of (0,1,0): dx = -0.5 and dz = 7.5, so |dz| wins and the
        /// suggested side is SOUTH. The structures then face south.
        /// </summary>
        private static readonly Vec3d SouthOfOrigin = new Vec3d(0, 1, 8);
        private readonly StandInServer server = new StandInServer(new GatesModSystem(), Path.Combine(AppContext.BaseDirectory, "assets"));
        private readonly StandInPlayer player = new StandInPlayer();

        /// <summary>
        /// Gives null for an unknown code, and the next call on it throws.
        /// </summary>
        private Block Block(string code) => server.GetBlock(new AssetLocation("gates:" + code));

        private bool Place(string code, BlockPos pos, BlockFacing face)
        {
            player.Entity.Pos = SouthOfOrigin;
            string failureCode = null;
            return Block(code).TryPlaceBlock(server, player, new ItemStack(), new BlockSelection { Position = pos, Face = face }, ref failureCode);
        }

        /// <summary>
        /// Returns what OnBlockInteractStart returns, so a test can tell a handled click from one
        /// that did nothing.
        /// </summary>
        private bool Use(BlockPos pos) => server.GetBlock(pos).OnBlockInteractStart(server, player, new BlockSelection { Position = pos, Face = BlockFacing.UP });

        /// <summary>
        /// Steps with a new Entity, not the player's, so the player's position plays no part.
        /// </summary>
        private void Step(BlockPos pos) => server.GetBlock(pos).OnEntityCollide(server, new Entity(), pos, BlockFacing.UP, new Vec3d(0, 0, 0), false);

        /// <summary>The states that the structures in the world are in.</summary>
        private string[] States() => server.BlockIds.Values.Select(id => server.Blocks[id].Variant)
            .Where(variant => variant.ContainsKey("state")).Select(variant => variant["state"]).Distinct().ToArray();

        [Fact]
        public void StartRegistersTheClassesThatTheBlocktypesName()
        {
            // Codes read type, part, state, then facing, in variant-group order.
            Assert.IsType<Gate>(Block("gate-spacer-opened-west"));
            Assert.IsType<Portcullis>(Block("portcullis-model-closed-north"));
            Assert.IsType<Drawbridge>(Block("drawbridge-spacerhorizontal-closed-east"));
            Assert.IsType<FloorPlate>(Block("floorplate-south"));
            Assert.Equal("DrawbridgeEntity", Block("drawbridge-model-opened-east").EntityClass);
            // Only model blocks get an entity class, so a spacer has no entity of its own.
            Assert.Null(Block("drawbridge-spacervertical-opened-east").EntityClass);
        }

        [Theory]
        [InlineData("gate", typeof(GateEntity))]
        [InlineData("portcullis", typeof(PortcullisEntity))]
        public void PlacingFillsTheGridFacingThePlayer(string type, Type entityType)
        {
            // Clicking a north face is refused. Then a block at (2,3,0), the far top corner of the
            // grid, blocks placing even on the top face.
            Assert.False(Place(type + "-model-closed-north", Origin, BlockFacing.NORTH));
            server.SetBlock(Block("floorplate-north").Id, new BlockPos(2, 3, 0));
            Assert.False(Place(type + "-model-closed-north", Origin, BlockFacing.UP));
            server.SetBlock(0, new BlockPos(2, 3, 0));

            Assert.True(Place(type + "-model-closed-north", Origin, BlockFacing.UP));
            // Facing south, the field offset adds normal.Z * field = +field to X. Fields 0 to 2 by
            // rows 1 to 3 give nine cells in the plane z = 0.
            var grid = Enumerable.Range(0, 3).SelectMany(field => Enumerable.Range(1, 3).Select(row => new BlockPos(field, row, 0)));
            // A strict equivalence, so the world holds exactly these nine blocks and nothing else.
            Assert.Equivalent(grid, server.BlockIds.Keys, true);
            Assert.Equal(type + "-model-closed-south", server.GetBlock(Origin).Code.Path);
            // Skip(1) leaves out (0,1,0), the main block checked just above.
            Assert.All(grid.Skip(1), pos => Assert.Equal(type + "-spacer-closed-south", server.GetBlock(pos).Code.Path));
            Assert.IsType(entityType, server.GetBlockEntity(Origin));
        }

        [Theory]
        [InlineData("gate")]
        [InlineData("portcullis")]
        public void UsingAnyPartSwitchesEveryPart(string type)
        {
            Place(type + "-model-closed-north", Origin, BlockFacing.UP);
            // The click lands on the far corner spacer, not the main block, yet every part
            // switches.
            Assert.True(Use(new BlockPos(2, 3, 0)));
            Assert.Equal(new[] { "opened" }, States());
            Use(new BlockPos(2, 3, 0));
            Assert.Equal(new[] { "closed" }, States());

            // Without its main block a part finds no start position and the click does nothing.
            server.ExchangeBlock(0, Origin);
            Assert.True(Use(new BlockPos(2, 3, 0)));
            Assert.Equal(new[] { "closed" }, States());
        }

        [Theory]
        [InlineData("gate", 1, 3)]
        [InlineData("portcullis", 2, 1)]
        [InlineData("drawbridge", 1, 1)]
        public void BreakingAnyPartRemovesTheWhole(string type, int field, int row)
        {
            Place(type + "-model-closed-north", Origin, BlockFacing.UP);
            // The drawbridge cell (1,1,3) lies in its flat part. The gate cell (1,3,0) and
            // portcullis cell (2,1,0) lie in their upright grids.
            server.SetBlock(0, new BlockPos(field, row, type == "drawbridge" ? 3 : 0));
            // No part is left, and the main block's entity is gone too.
            Assert.Empty(server.BlockIds);
            Assert.Null(server.GetBlockEntity(Origin));
        }

        [Fact]
        public void DrawbridgeStandsUprightAndLiesFlatOnceThereIsRoomForBoth()
        {
            // (2,1,3) is the far corner of the flat part, so a plate there blocks placement.
            server.SetBlock(Block("floorplate-north").Id, new BlockPos(2, 1, 3));
            Assert.False(Place("drawbridge-model-closed-north", Origin, BlockFacing.UP));
            server.SetBlock(0, new BlockPos(2, 1, 3));

            Assert.True(Place("drawbridge-model-closed-north", Origin, BlockFacing.UP));
            // Fields 0 to 2 over rows 0 to 3, laid flat and upright. Row 0 is shared, so 3 * 4 * 2
            // - 3 = 21 cells.
            var parts = Enumerable.Range(0, 3).SelectMany(field => Enumerable.Range(0, 4)
                .SelectMany(row => new[] { new BlockPos(field, 1, row), new BlockPos(field, 1 + row, 0) })).Distinct();
            Assert.Equal(21, parts.Count());
            Assert.Equivalent(parts, server.BlockIds.Keys, true);
            Assert.Equal("drawbridge-spacerhorizontal-closed-south", server.GetBlock(new BlockPos(2, 1, 3)).Code.Path);
            Assert.Equal("drawbridge-spacervertical-closed-south", server.GetBlock(new BlockPos(2, 4, 0)).Code.Path);
        }

        [Fact]
        public void DrawbridgeLowersFromAFlatPartAndRaisesFromAnUprightOne()
        {
            Place("drawbridge-model-closed-north", Origin, BlockFacing.UP);
            // Opening from a flat cell and closing from the top of the upright part shows both
            // halves lead to one main block.
            Use(new BlockPos(1, 1, 3));
            Assert.Equal(new[] { "opened" }, States());
            Use(new BlockPos(2, 4, 0));
            Assert.Equal(new[] { "closed" }, States());

            server.ExchangeBlock(0, Origin);
            Assert.True(Use(new BlockPos(2, 4, 0)));
            Assert.Equal(new[] { "closed" }, States());
        }

        /// <summary>
        /// Claims the click by setting PreventDefault, while still returning false.
        /// </summary>
        private class ClaimingBehavior : BlockBehavior
        {
            public override bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel, ref EnumHandling handling)
            {
                handling = EnumHandling.PreventDefault;
                return false;
            }
        }

        [Fact]
        public void ABehaviourThatHandlesTheClickStopsTheDrawbridge()
        {
            Place("drawbridge-model-closed-north", Origin, BlockFacing.UP);
            // Every Drawbridge block object is shared by all cells of its variant, so the cells a
            // toggle would switch to also carry the behaviour.
            foreach (Block block in server.Blocks.OfType<Drawbridge>()) block.BlockBehaviors = new BlockBehavior[] { new ClaimingBehavior() };
            // Both clicks report handled, but no part switches.
            Assert.True(Use(new BlockPos(1, 1, 3)));
            Assert.True(Use(Origin));
            Assert.Equal(new[] { "closed" }, States());
        }

        [Fact]
        public void FloorPlateGoesOnlyOnATopFace()
        {
            // A side face is refused. On the top face the plate keeps its east code, even though
            // the player stands south.
            Assert.False(Place("floorplate-east", Origin, BlockFacing.WEST));
            Assert.True(Place("floorplate-east", Origin, BlockFacing.UP));
            Assert.Equal("floorplate-east", server.GetBlock(Origin).Code.Path);
        }

        [Fact]
        public void SteppingOnAPlateOpensTheClosedStructureOnItsSide()
        {
            // The gate fills (0..2, 1..3, 0) facing south. Each plate checks the cell one step
            // south: from (1,1,1) that is the empty (1,1,2), from (1,1,-1) it is the gate part
            // (1,1,0).
            Place("gate-model-closed-north", Origin, BlockFacing.UP);
            Place("floorplate-south", new BlockPos(1, 1, 1), BlockFacing.UP);
            Place("floorplate-south", new BlockPos(1, 1, -1), BlockFacing.UP);

            Step(new BlockPos(1, 1, 1));
            Assert.Equal(new[] { "closed" }, States());
            Step(new BlockPos(1, 1, -1));
            Assert.Equal(new[] { "opened" }, States());
            // A second step on an open gate leaves it open instead of closing it.
            Step(new BlockPos(1, 1, -1));
            Assert.Equal(new[] { "opened" }, States());
        }
    }
}
