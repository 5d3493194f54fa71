using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;

// Starts each test from an empty engine world, with its own PlayerPrefs folder and the game server
// stand-in on a free local port; the host runs commands as the README's start command does.
public static class GameWorld
{
	public static GameServerHost server;
	public static string ServerUrl;

	// The example scene files the host runs as each scene loads; no arguments for the host's Call; the active scene.
	public static readonly string Example = Path.Combine(Path.GetDirectoryName(Application.dataPath), "example");
	public static readonly List<string> None = new List<string>();
	public static string Active => SceneManager.GetActiveScene().name;

	// The server stand-in's record of a user, by default of the logged-in player.
	public static GameServerHost.User ServerUser(int id) => server.State.Users.Find(u => u.Id == id);
	public static GameServerHost.User ServerUser() => ServerUser(uManager_script.instance.deviceObj.userID);

	// A part asset with these values.
	public static T Part<T>(float core, float shield, float armor, float weapon, float truster) where T : U_MechBase
	{
		var p = ScriptableObject.CreateInstance<T>();
		p.uCore = core; p.uShield = shield; p.uArmor = armor; p.uWeapon = weapon; p.uTruster = truster;
		return p;
	}

	public static Host New(string scenesDir = null, bool keepSaved = false)
	{
		var prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", prefs);
		if (Directory.Exists(prefs) && !keepSaved) Directory.Delete(prefs, true);
		PlayerLoop.Reset();
		ResetLoader();
		// The input's statics outlive the world too: a drag one test leaves held moves no later player.
		foreach (var f in typeof(input_control_script.InputRaw).GetFields()) f.SetValue(null, Activator.CreateInstance(f.FieldType));
		return new Host(scenesDir) { output = TextWriter.Null };
	}

	// The loader's statics outlive the world: no load is left pending for the next start or test.
	public static void ResetLoader()
	{
		loading_scn_script._loadScene = SceneList.Null;
		typeof(loading_scn_script).GetField("levelToLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, SceneList.Null);
		// So do the bundle manager's: a start's first load waits for its own manager to set the bundles' URL.
		typeof(AssetBundleManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(AssetBundleManager).GetField("baseUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// A fresh server (empty state) for this test; its API URL is what DB_Manager.URL_Header takes.
	public static string StartServer()
	{
		server?.Stop();
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		server = new GameServerHost(port) { Log = null };
		server.Start();
		return ServerUrl = "http://127.0.0.1:" + port + "/api/";
	}

	// The managers of the first scene pointed at this test's server, and a new player logged in as the start
	// screen's log-in does: its owned and equipped parts, skill slots and collections come from the server and bundles.
	public static uManager_script LogIn(Host host, bool newServer = true)
	{
		string url = newServer ? StartServer() : ServerUrl;
		host.Run("new SystemManagers @SystemManagers");
		host.Run("set SystemManagers:DB_Manager.URL_Header " + url);
		host.Run("set SystemManagers:Collection_Reference.bundleUrlDebug " + Application.dataPath + "/AssetBundles/");
		host.Run("new UserManager @UserManager");
		DataFormat.Load();
		Run(uManager_script.instance.CheckAccountVariant());
		Assert.True(uManager_script.instance.mechCollectionLoaded);
		return uManager_script.instance;
	}

	// Runs a coroutine on the user manager, as the game runs its requests, and the frames until it has ended.
	public static void Run(IEnumerator routine)
	{
		bool done = false;
		IEnumerator Wrap()
		{
			yield return uManager_script.instance.StartCoroutine(routine);
			done = true;
		}
		uManager_script.instance.StartCoroutine(Wrap());
		Assert.True(RunUntil(() => done));
	}

	// The lines the game prints while the action runs.
	public static string[] Logged(Action action)
	{
		var console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString().Split('\n');
	}

	// Runs frames until the condition holds (HTTP answers come in real time, so frames wait a little).
	public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return true;
			PlayerLoop.RunFrame(1f / 30f);
			Thread.Sleep(1);
		}
		return condition();
	}
}
