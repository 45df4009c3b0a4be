using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One engine for the whole run: the singletons live as long as the process.</summary>
public static class Game
{
	public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	public static readonly List<string> Log = new List<string>();

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Initialize() { }

	static Game()
	{
		Application.persistentDataPath = Path.Combine(Root, "data");
		Application.platform = RuntimePlatform.IPhonePlayer;
		Screen.width = 640;
		Screen.height = 1136;
		Screen.dpi = 326;
		Engine.Seed(7);
		Debug.Logged += (level, text) => Log.Add(level + ": " + text);
		Player.Scenes.ConfigHost = "http://127.0.0.1:9/";
		Player.Scenes.Register();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step();
	}

	/// <summary>Steps frames until the condition holds; fails after the given real seconds.</summary>
	public static void Until(Func<bool> condition, double seconds = 10)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Engine.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>Starts the game at Load, as the player does, and waits for the menu.</summary>
	public static Home Start(string host = "http://127.0.0.1:9/")
	{
		Player.Scenes.ConfigHost = host;
		Engine.LoadScene("Load");
		Until(() => Engine.Scene == "Menu");
		Frames(2);
		return UnityEngine.Object.FindObjectOfType<Home>();
	}

	public static bool Logged(string text) { return Log.Any(l => l.Contains(text)); }

	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	public static T Field<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>Takes the test purchase back, also from the backup Configuration keeps for its
	/// next version wipe.</summary>
	public static void ForgetPurchase()
	{
		ObscuredPrefs.DeleteKey(InAppPurchases.PRODUCT_REMOVE_ADS);
		object backup = Field<object>(Configuration.Instance, "backup");
		backup.GetType().GetField("boughtRemoveAds").SetValue(backup, null);
		Set(Configuration.Instance, "backup", backup);
	}

	/// <summary>A dictionary read from typed JSON, as the config files hold it.</summary>
	public static Dictionary Json(string json)
	{
		Dictionary dictionary = new Dictionary();
		Assert.True(dictionary.TryParse(json.Replace('\'', '"')));
		return dictionary;
	}

	/// <summary>Writes the config host's files with Load's own authoring methods, with the given
	/// host baked into the URLs, under folder/Slices/1.0.1/Configuration/. They run in a started
	/// game, whose Configuration gives the version.</summary>
	public static string WriteConfigFiles(string host, string folder)
	{
		Start();
		string previous = Application.persistentDataPath;
		string scratch = Path.Combine(Root, "authoring-" + Guid.NewGuid());
		Application.persistentDataPath = scratch;
		try
		{
			Load load = new GameObject("Authoring").AddComponent<Load>();
			load.host = host;
			Call(load, "CreateSplitCfg", "101I");
			Call(load, "CreateTestCfg", "101I", new[] { "A", "B" });
			Call(load, "CreateSegmentCfg", "101I", "A", true);
			Call(load, "CreateSegmentCfg", "101I", "B", false);
			UnityEngine.Object.DestroyImmediate(load.gameObject);
		}
		finally { Application.persistentDataPath = previous; }
		string target = Path.Combine(folder, "Slices", "1.0.1", "Configuration");
		Directory.CreateDirectory(Path.Combine(target, "101I"));
		File.Copy(Path.Combine(scratch, "Split_101I.cfg"), Path.Combine(target, "Split.cfg"), true);
		foreach (string file in Directory.GetFiles(Path.Combine(scratch, "101I"))) File.Copy(file, Path.Combine(target, "101I", Path.GetFileName(file)), true);
		return target;
	}
}

/// <summary>A static file server on a loopback port, as python's http.server serves
/// stubs/config-server.</summary>
public sealed class FileHost : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string folder;

	public FileHost(string folder)
	{
		this.folder = folder;
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(Serve);
	}

	public string Url { get { return "http://127.0.0.1:" + (20000 + Environment.ProcessId % 20000) + "/"; } }

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
			if (path.EndsWith("slow")) await Task.Delay(3000);
			if (File.Exists(path))
			{
				byte[] bytes = File.ReadAllBytes(path);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			else context.Response.StatusCode = 404;
			context.Response.Close();
		}
	}

	public void Dispose() { listener.Close(); }
}
