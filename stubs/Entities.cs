// Stand-in for the game engine's API (Vintagestory.API.Common.Entities): an entity is only a position here.
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common.Entities
{
    public class Entity
    {
        public Vec3d Pos = new Vec3d(0, 0, 0);
    }
}
