using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One app run for a test: the server stand-in on a free loopback port with a copy of its data, the
// player's scenes, and the player's commands. Engine and app state are static, so tests run one at a time.
public sealed class App : IDisposable
{
    public readonly Driver Driver = new Driver { Out = new StringWriter(), Err = new StringWriter() };
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "vrviewer-test-" + Guid.NewGuid().ToString("N"));
    public readonly string ServerDir;
    IDisposable server;

    // data, when given, edits the copy of the server's data (settings.json etc.) before the server starts.
    public App(bool withServer = true, string dir = null, Action<string> data = null)
    {
        if (dir != null) Dir = dir;
        Headless.Reset();
        Headless.Init(Dir);
        Headless.DataPath = Path.Combine(Dir, "Data");
        Directory.CreateDirectory(Path.Combine(Headless.DataPath, "Managed"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Assembly-CSharp.dll"), Path.Combine(Headless.DataPath, "Managed", "Assembly-CSharp.dll"), true);
        Headless.Hosts.Clear();
        ServerDir = Path.Combine(Dir, "server");
        int port = FreePort();
        if (!Directory.Exists(ServerDir)) Copy(Path.Combine(AppContext.BaseDirectory, "data"), ServerDir);
        data?.Invoke(ServerDir);
        if (withServer) server = Server.ServerHost.Start(port, ServerDir);
        foreach (var h in Program.Hosts.Append("chat")) Headless.Hosts[h] = "http://127.0.0.1:" + port;
        Scenes.Register();
        SceneManager.LoadScene("01_Login");
        Headless.Run(0.3f);
    }

    // Runs one or more player commands.
    public App Do(params string[] lines) { foreach (var l in lines) Driver.Execute(l); return this; }

    // What `show` prints (for one object or the whole screen).
    public string Show(string what = "")
    {
        var w = (StringWriter)Driver.Out;
        w.GetStringBuilder().Clear();
        Driver.Execute(("show " + what).Trim());
        return w.ToString();
    }

    // Runs frames until the condition holds; fails after a generous bound.
    public void Until(Func<bool> cond, string what, float seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!cond())
        {
            Assert.True(DateTime.UtcNow < end, "timed out waiting for: " + what + "\n" + Show());
            Headless.Run(0.05f);
        }
    }

    public void UntilShown(string text, float seconds = 30) => Until(() => Show().Contains(text), "'" + text + "' on screen", seconds);

    public static GameObject Go(string nameOrPath) => Headless.FindPath(nameOrPath);
    public static bool Active(string nameOrPath) { var g = Go(nameOrPath); return g != null && g.activeInHierarchy; }

    public App Login(string mail = "aki@example.com", string pass = "akipass1")
    {
        UntilShown("mail");
        Do("type mail " + mail, "type pass " + pass, "click LoginButton");
        Until(() => SceneManager.GetActiveScene().name == "02_Home2_PC", "home scene");
        return this;
    }

    // The app started again over the same folder (PlayerPrefs, server data), as after quitting it.
    public App Restart()
    {
        Application.Quit();
        server?.Dispose();
        server = null;
        return new App(dir: Dir);
    }

    // A form POST to the server stand-in (as the app sends it to any of its hosts); returns the reply text.
    public static string Post(string path, params string[] nameValue)
    {
        var form = new System.Collections.Generic.Dictionary<string, string>();
        for (int i = 0; i + 1 < nameValue.Length; i += 2) form[nameValue[i]] = nameValue[i + 1];
        using var http = new System.Net.Http.HttpClient();
        var url = Headless.Hosts["api.contents-service.example"] + path;
        return http.PostAsync(url, new System.Net.Http.FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    public void Dispose()
    {
        try { Photon.Pun.PhotonNetwork.Disconnect(); Headless.Run(0.1f); } catch { }
        Headless.Reset();
        server?.Dispose();
        try { Directory.Delete(Dir, true); } catch { }
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }
}
