// Stands in for the Solmedex Web API server's database: the seed's tables, kept in memory.
using System.Text.Json.Nodes;

namespace SolmedexServer
{
    public class Db
    {
        private readonly JsonObject root;

        public Db(string path)
        {
            root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            foreach (var row in root.Select(t => t.Value).OfType<JsonArray>().SelectMany(t => t).OfType<JsonObject>())
            {
                foreach (var (key, value) in row.ToList())
                {
                    if (value is JsonValue v && v.TryGetValue(out string s) && s.StartsWith("today "))
                    {
                        row[key] = DateTime.Today.Add(TimeSpan.Parse(s.Substring(6))).ToString("s");
                    }
                }
            }
        }

        public JsonNode Settings => root["Settings"];

        public IEnumerable<JsonNode> this[string table] => root[table].AsArray();

        public JsonNode Row(string table, string key, string id)
        {
            return this[table].FirstOrDefault(r => id != null && r.S(key) == id);
        }

        public JsonObject Insert(string table, string key, JsonObject row)
        {
            row[key] = this[table].Select(r => r.L(key)).DefaultIfEmpty(0).Max() + 1;
            root[table].AsArray().Add(row);
            return row;
        }
    }

    public static class Rows
    {
        public static string S(this JsonNode row, string key)
        {
            return row?[key]?.ToString();
        }

        public static long L(this JsonNode row, string key)
        {
            return row?[key] == null ? 0 : long.Parse(row[key].ToString());
        }

        public static bool B(this JsonNode row, string key)
        {
            return row?[key] != null && row[key].GetValue<bool>();
        }

        public static JsonObject Pick(this JsonNode row, params string[] keys)
        {
            var result = new JsonObject();
            foreach (var key in keys.Where(k => row[k] != null))
            {
                result[key] = row[key].DeepClone();
            }
            return result;
        }
    }
}
