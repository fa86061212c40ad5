using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Start.Scenes
{
    /// <summary>
    /// Names of engine assets (animator controllers, effects, sprites) that the data in
    /// StreamingAssets asks for by key: the start makes one blank asset or prefab per name, as the
    /// Unity project held one per name.
    /// </summary>
    public static class DataNames
    {
        private static Dictionary<string, List<string>> cache;
        private static string cachedRoot;

        /// <summary>Every distinct string value of the given JSON field names under Data/.</summary>
        public static List<string> Of(params string[] fields)
        {
            var result = new List<string>();
            foreach (string f in fields)
            {
                foreach (string v in Values(f))
                {
                    if (!result.Contains(v)) result.Add(v);
                }
            }
            return result;
        }

        private static List<string> Values(string field)
        {
            string root = Path.Combine(Application.streamingAssetsPath ?? "", "Data");
            if (cache == null || cachedRoot != root)
            {
                cache = new Dictionary<string, List<string>>();
                cachedRoot = root;
            }
            List<string> values;
            if (cache.TryGetValue(field, out values)) return values;
            values = new List<string>();
            if (Directory.Exists(root))
            {
                // "field": "value"  or  "field": ["a", "b"]
                var one = new Regex("\"" + Regex.Escape(field) + "\"\\s*:\\s*\"([^\"]*)\"");
                var many = new Regex("\"" + Regex.Escape(field) + "\"\\s*:\\s*\\[([^\\]]*)\\]");
                var item = new Regex("\"([^\"]*)\"");
                foreach (string file in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories).OrderBy(x => x))
                {
                    string text = File.ReadAllText(file);
                    foreach (Match m in one.Matches(text)) Add(values, m.Groups[1].Value);
                    foreach (Match m in many.Matches(text))
                    {
                        foreach (Match i in item.Matches(m.Groups[1].Value)) Add(values, i.Groups[1].Value);
                    }
                }
            }
            cache[field] = values;
            return values;
        }

        /// <summary>The speakers of the dialogs ("boss: ..." lines of Dialogs/**/*.json), plus "worker" and "player".</summary>
        public static List<string> Speakers()
        {
            var result = new List<string> { "worker", "player" };
            string root = Path.Combine(Application.streamingAssetsPath ?? "", "Dialogs");
            if (!Directory.Exists(root)) return result;
            var line = new Regex("\"([A-Za-z0-9_]+):");
            foreach (string file in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories).OrderBy(x => x))
            {
                foreach (Match m in line.Matches(File.ReadAllText(file))) Add(result, m.Groups[1].Value);
            }
            return result;
        }

        private static void Add(List<string> list, string v)
        {
            if (!string.IsNullOrEmpty(v) && v != "None" && !list.Contains(v)) list.Add(v);
        }
    }
}
