using System;
using System.IO;

namespace Start
{
    /// <summary>
    /// The start: `Start [--save DIR] [SESSION_FILE]`. Boots the game (scene 0, or Login when the
    /// settings say so), then runs typed commands from the session file or standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveDir = null;
            string session = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length) saveDir = Path.GetFullPath(args[++i]);
                else session = args[i];
            }

            if (session != null && !File.Exists(session))
            {
                Console.Error.WriteLine("no such session file: " + session);
                return 2;
            }

            Boot.Init(saveDir);
            Console.Error.WriteLine("[Start] streamingAssetsPath " + UnityEngine.Application.streamingAssetsPath);
            Console.Error.WriteLine("[Start] persistentDataPath " + UnityEngine.Application.persistentDataPath);
            Boot.LoadFirstScene();
            Commands.RunFrames(1);

            using (TextReader reader = session != null ? new StreamReader(session) : Console.In)
            {
                Commands.RunAll(reader);
            }

            Scenes.LoginScene.StopServer();
            return Commands.Errors > 0 ? 1 : 0;
        }
    }
}
