using System;
using System.IO;
using Newtonsoft.Json;

namespace Start
{
    /// <summary>
    /// start.settings.json, copied beside the program. Relative paths are taken from the program's
    /// folder. The save folder can be overridden by the START_SAVE_DIR environment variable or the
    /// `--save DIR` argument (relative to the current folder). loginPort 0 picks a free port.
    /// </summary>
    public class StartSettings
    {
        public string persistentDataPath = "save";
        public int loginPort = 8765;
        public int randomSeed = 12345;
        public bool showLogin = false;
        public string accountsFile = "accounts.txt";

        public const string FileName = "start.settings.json";
        public const string SaveDirVariable = "START_SAVE_DIR";

        public static string ProgramDir
        {
            get { return AppContext.BaseDirectory; }
        }

        public static StartSettings Load()
        {
            string file = Path.Combine(ProgramDir, FileName);
            StartSettings settings = File.Exists(file)
                ? JsonConvert.DeserializeObject<StartSettings>(File.ReadAllText(file))
                : new StartSettings();
            string env = Environment.GetEnvironmentVariable(SaveDirVariable);
            if (!string.IsNullOrEmpty(env))
            {
                settings.persistentDataPath = Path.GetFullPath(env);
            }
            return settings;
        }

        public string FullPersistentDataPath
        {
            get { return Path.GetFullPath(Path.Combine(ProgramDir, persistentDataPath)); }
        }

        public string FullAccountsFile
        {
            get { return Path.GetFullPath(Path.Combine(ProgramDir, accountsFile)); }
        }
    }
}
