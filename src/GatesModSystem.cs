/*
 * Registers the mod's four block classes and four block-entity classes under the names the
 * blocktype JSON uses. The server resolves a blocktype's class while loading it, so Start has to
 * run before any blocktype loads.
 */
using gates.src.block;
using gates.src.blockentity;
using Vintagestory.API.Common;

namespace gates.src
{
    /// <summary>
    /// The mod's start: registers the block and block-entity classes that the blocktypes in assets/
    /// name.
    /// </summary>
    public class GatesModSystem : ModSystem
    {
        public override void Start(ICoreAPI api)
        {
            base.Start(api);
            api.RegisterBlockClass("Gate", typeof(Gate));
            api.RegisterBlockClass("Portcullis", typeof(Portcullis));
            api.RegisterBlockClass("Drawbridge", typeof(Drawbridge));
            api.RegisterBlockClass("FloorPlate", typeof(FloorPlate));
            // Entity names are only looked up later, when a block whose entityClass names them is
            // placed.
            api.RegisterBlockEntityClass("GateEntity", typeof(GateEntity));
            api.RegisterBlockEntityClass("PortcullisEntity", typeof(PortcullisEntity));
            api.RegisterBlockEntityClass("DrawbridgeEntity", typeof(DrawbridgeEntity));
            api.RegisterBlockEntityClass("FloorPlateEntity", typeof(FloorPlateEntity));
        }
    }
}
