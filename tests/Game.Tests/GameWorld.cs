using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

// Starts each test from an empty engine world, with its own PlayerPrefs folder and the game server
// stand-in on a free local port; the host runs commands as the README's start command does.
public static class GameWorld
{
	public static GameServerHost server;
	public static string ServerUrl;

	public static Host New(string scenesDir = null)
	{
		var prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", prefs);
		if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
		PlayerLoop.Reset();
		ResetLoader();
		return new Host(scenesDir) { output = TextWriter.Null };
	}

	// The loader's statics outlive the world: no load is left pending for the next start or test.
	public static void ResetLoader()
	{
		loading_scn_script._loadScene = SceneList.Null;
		typeof(loading_scn_script).GetField("levelToLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, SceneList.Null);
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
