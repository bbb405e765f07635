using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the host does (the same scenes and commands), against the server stand-in started in this process.
public static class Play
{
    static Microsoft.AspNetCore.Builder.WebApplication server;
    public static string Prefs;

    // A new run of the program: fresh device data unless keepPrefs, the game's static state as at process start, scene 0.
    public static void Start(bool keepPrefs = false)
    {
        if (server == null)
        {
            server = GameServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
        }
        if (!keepPrefs)
        {
            Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("UNITY_PREFS", Prefs);
        }
        Engine.Reset();
        UserData.Clear();
        UserDataManager.ClearCache();
        UserController.Clear();
        UserController.onRankingChanged = null;
        typeof(RankingPanel).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        typeof(UserData).GetProperty("LastLogin").SetValue(null, UserData.LOGIN_NONE);
        foreach (var f in typeof(UserDataManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.Name.StartsWith("callbacks")))
            ((IDictionary)f.GetValue(null)).Clear();
        DataManager.Shop = new ShopData();
        DataManager.Mission = new MissionData();
        DataManager.Building = new BuildingData();
        DataManager.Tutorial = new TutorialData();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Run(1);
    }

    // Signs in as a new guest and waits for scene Main. With skipTutorial the player leaves the app (the tutorial, marked
    // done as it starts, reaches the server) and starts it again, so the saved guest signs in with no tutorial.
    public static void Guest(bool skipTutorial = true)
    {
        Start();
        Do("tap LoadingPanel.OnBtnClicked 2");
        Engine.Run(3);
        Assert.NotNull(GamePanel.Instance);
        if (skipTutorial)
        {
            Restart();
            Assert.False(TutorialPopup.Instance.IsTutorial);
        }
        Assert.Empty(Engine.Errors);
    }

    // The player leaves the app (it goes to the background and saves to the server) and starts it again.
    public static void Restart()
    {
        Engine.Pause(true);
        Engine.Step();
        Start(keepPrefs: true);
        Engine.Run(3);
    }

    // What the device logged (share sheet, store, ads, notifications) while the action ran.
    public static string Logged(Action action)
    {
        var (was, log) = (Console.Out, new StringWriter());
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(was); }
        return log.ToString();
    }

    public static string Do(string line) => Commands.Run(line);

    public static string Show() => Commands.Run("show");

    public static void Wait(float seconds) => Engine.Run(seconds);
}
