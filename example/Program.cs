// The host's part: starts the stand-in server with the mod and carries out a player's actions, one a
// line from standard input (see README).
using System;
using System.IO;
using System.Linq;
using gates.src;
using Stubs;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

// Builds an in-memory server that has run the mod's Start and loaded its blocktypes, then turns
// each line of standard input into the block call the game would make, until input ends. The five
// commands are place, use, break, step and show. One player serves every command, so a position
// set by place stays on it for later lines.
var server = new StandInServer(new GatesModSystem(), Path.Combine(AppContext.BaseDirectory, "assets"));
var player = new StandInPlayer();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so repeated spaces are harmless, and a blank line gives no words
    // and is skipped.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        switch (words[0])
        {
            case "place":
                // Codes are typed without a domain, e.g. "place gate-model-closed-north 0 1 0 up 0
                // 1 8". An unknown code gives null.
                Block block = server.GetBlock(new AssetLocation("gates:" + words[1]));
                if (block == null)
                {
                    Console.WriteLine("unknown block: " + words[1]);
                    break;
                }
                // Words 2 to 4 are the target position, word 5 the clicked face (e.g. "up") and
                // words 6 to 8 the player's position.
                var selection = new BlockSelection { Position = ReadPos(words, 2), Face = BlockFacing.FromCode(words[5]) };
                // The player's position is set before placing because the tests show a placed
                // structure turning toward it.
                player.Entity.Pos = new Vec3d(double.Parse(words[6]), double.Parse(words[7]), double.Parse(words[8]));
                string failureCode = null;
                // The failure code is not printed; only the result decides between "placed" and
                // "refused".
                Console.WriteLine(block.TryPlaceBlock(server, player, new ItemStack(), selection, ref failureCode) ? "placed" : "refused");
                break;
            case "use":
                BlockPos usePos = ReadPos(words, 1);
                server.GetBlock(usePos).OnBlockInteractStart(server, player, new BlockSelection { Position = usePos, Face = BlockFacing.UP });
                break;
            case "break":
                // Writing air through SetBlock runs the old block's OnBlockRemoved, so breaking
                // one part can remove a whole structure.
                server.SetBlock(0, ReadPos(words, 1));
                break;
            case "step":
                BlockPos stepPos = ReadPos(words, 1);
                // Imitates an entity landing on top of the block with no speed and no impact.
                server.GetBlock(stepPos).OnEntityCollide(server, player.Entity, stepPos, BlockFacing.UP, new Vec3d(0, 0, 0), false);
                break;
            case "show":
                // Sorts by X, then Y, then Z so the listing does not follow dictionary order; air
                // is never listed.
                foreach (var (pos, id) in server.BlockIds.OrderBy(entry => (entry.Key.X, entry.Key.Y, entry.Key.Z)))
                {
                    Console.WriteLine($"{pos.X} {pos.Y} {pos.Z} {server.Blocks[id].Code}");
                }
                break;
            default:
                Console.WriteLine("unknown action: " + words[0]);
                break;
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        // Reached when a number does not parse or words are missing, as in "use 1 2"; the loop
        // goes on with the next line.
        Console.WriteLine("cannot read: " + line);
    }
}

// Reads three integers starting at index first, e.g. first = 2 reads words 2, 3 and 4.
static BlockPos ReadPos(string[] words, int first)
{
    return new BlockPos(int.Parse(words[first]), int.Parse(words[first + 1]), int.Parse(words[first + 2]));
}
