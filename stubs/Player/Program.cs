// Stand-in for the Unity player and scene files: the player's start (data folder, server and host map, scenes, frame loop, commands from standard input).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Headless.RegisterScene("01_Login", Login);
            Headless.RegisterScene("02_Home2_PC", Home);
            Headless.RegisterScene("03_Content", Content);
        }
    }

    public static class Program
    {
        // Every host the scripts name.
        public static readonly string[] Hosts = { "www.viewer-portal.example", "api.viewer-portal.example", "api.service.example", "support.service.example",
            "api.contents-service.example", "stg-api.contents-service.example", "new-api.contents-service.example" };

        // dotnet run --project stubs/Player -- [--data DIR] [--server PORT] [--carrier]
        public static int Main(string[] args)
        {
            string data = "player-data";
            int port = 0;
            // --carrier: the device is on a mobile data network (Application.internetReachability).
            if (Array.IndexOf(args, "--carrier") >= 0) Headless.Reachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--server" && !int.TryParse(args[++i], out port)) { Console.Error.WriteLine("--server takes a port"); return 2; }

            // PlayerPrefs and caches go in the data folder; dataPath is the build's Data folder (Managed/Assembly-CSharp.dll).
            Headless.Init(data);
            Headless.DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
            IDisposable server = null;
            if (port > 0)
            {
                var dir = Path.Combine(Path.GetFullPath(data), "server");
                if (!Directory.Exists(dir)) Copy(Path.Combine(AppContext.BaseDirectory, "data"), dir);
                server = Server.ServerHost.Start(port, dir);
                foreach (var h in Hosts) Headless.Hosts[h] = "http://127.0.0.1:" + port;
                Headless.Hosts["chat"] = "http://127.0.0.1:" + port;
            }

            Scenes.Register();
            SceneManager.LoadScene("01_Login");
            Headless.Run(0); // the first frame loads the scene before any command is read
            var lines = new ConcurrentQueue<string>();
            bool eof = false;
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); eof = true; }) { IsBackground = true }.Start();
            var driver = new Driver();
            while (!driver.Quit && !Headless.QuitRequested && !(eof && lines.IsEmpty))
            {
                while (!driver.Quit && lines.TryDequeue(out var line)) driver.Execute(line);
                Headless.Run(0);
            }
            if (!Headless.QuitRequested) Application.Quit();
            server?.Dispose();
            return 0;
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
