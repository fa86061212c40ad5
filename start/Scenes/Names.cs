using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Start.Scenes
{
    /// <summary>
    /// The StoryGenerator's lists (localization ids of names and biographies), as the scene held
    /// them: the ids of the English localization that start with "name_male_", "name_female_" and
    /// "bio_".
    /// </summary>
    public static class Names
    {
        public static List<string> Male() { return Ids("name_male_"); }

        public static List<string> Female() { return Ids("name_female_"); }

        public static List<string> Biographies() { return Ids("bio_"); }

        private static Dictionary<string, string> table;

        private static List<string> Ids(string prefix)
        {
            if (table == null)
            {
                string file = Path.Combine(Application.streamingAssetsPath, "Localization", "English", "Base.json");
                table = File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file))
                    : new Dictionary<string, string>();
            }
            return table.Keys.Where(k => k.StartsWith(prefix)).OrderBy(k => k).ToList();
        }
    }
}
