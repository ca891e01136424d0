// Stand-in for the game engine's API (Vintagestory.API.Datastructures): read access to a blocktype's JSON.
using System.Text.Json.Nodes;

namespace Vintagestory.API.Datastructures
{
    public class JsonObject
    {
        private readonly JsonNode token;

        public JsonObject(JsonNode token)
        {
            this.token = token;
        }

        public JsonObject this[string key] => new JsonObject(token?[key]);

        public int AsInt(int defaultValue = 0) => token == null ? defaultValue : token.GetValue<int>();

        public string AsString(string defaultValue = null) => token == null ? defaultValue : token.GetValue<string>();
    }
}
