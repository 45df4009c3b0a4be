// The start: does the engine's part and no more. Builds the scenes, loads Load, runs frames in real
// time at 60 a second and takes commands from standard input: tap, drag DX DY, click NAME, yes,
// no, look, quit. End of input quits once the commands read have run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Command text comes in on a reader thread. Run turns taps and drags into a queue of per-frame
	/// pointer states, and the main loop feeds these to Engine.Step one per frame.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// A concurrent queue, because the reader thread adds lines while the main loop takes them
		/// out.
		/// </summary>
		static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		/// <summary>
		/// Holds one entry per coming frame. A position means pressed at that screen point, and
		/// null means released. Only the main thread touches it.
		/// </summary>
		static readonly Queue<Vector3?> pointer = new Queue<Vector3?>();

		public static int Main(string[] args)
		{
			// Arguments are read in flag–value pairs, and a lone trailing flag is skipped by the i
			// + 1 test. Any platform value other than iphone or editor selects Android.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string value = args[i + 1];
				switch (args[i])
				{
					case "--platform":
						Application.platform = value == "iphone" ? RuntimePlatform.IPhonePlayer : value == "editor" ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android;
						break;
					case "--screen":
						// "1080x1920" gives width 1080 and height 1920. A value without an "x" or
						// with non-numbers throws here.
						string[] size = value.Split('x');
						Screen.width = int.Parse(size[0]);
						Screen.height = int.Parse(size[1]);
						break;
					case "--dpi": Screen.dpi = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "--data": Application.persistentDataPath = value; break;
					// Adds a trailing slash when it is missing, because Scenes appends paths
					// straight onto this host.
					case "--config-host": Scenes.ConfigHost = value.EndsWith("/") ? value : value + "/"; break;
					default:
						Console.Error.WriteLine("usage: --platform android|iphone|editor --screen WxH --dpi N --data DIR --config-host URL");
						return 2;
				}
			}

			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) commands.Enqueue(line.Trim());
				commands.Enqueue("quit");
			});
			// A background thread, so a read that is still blocked does not keep the process alive
			// after Main returns.
			reader.IsBackground = true;
			reader.Start();

			Scenes.Register();
			Engine.LoadScene("Load");
			Stopwatch clock = Stopwatch.StartNew();
			for (long frame = 1; ; frame++)
			{
				string command;
				// A new command is taken only once the pointer queue is empty. This way a tap or
				// drag plays out over its frames before the next command runs, and at most one
				// command runs per frame.
				if (pointer.Count == 0 && commands.TryDequeue(out command) && !Run(command)) return 0;
				Vector3? press = pointer.Count > 0 ? pointer.Dequeue() : null;
				// On a frame with no queued pointer entry, Step gets not-pressed and the zero
				// vector.
				Engine.Step(press.HasValue, press ?? Vector3.zero);
				// Frame N is due N*1000/60 ms after start, so frame 3 is due at 50 ms. A late
				// frame gets no sleep, which lets the loop catch up instead of drifting.
				long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
				if (wait > 0) Thread.Sleep((int)wait);
			}
		}

		/// <summary>Runs one command; false on quit.</summary>
		static bool Run(string command)
		{
			string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			// Taps and drags all start from the middle of the screen.
			Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			switch (words[0])
			{
				case "quit":
					return false;
				case "tap":
					// A tap is one pressed frame at the centre followed by one released frame.
					pointer.Enqueue(centre);
					pointer.Enqueue(null);
					break;
				case "drag":
					if (words.Length < 3) { Console.WriteLine("usage: drag DX DY"); break; }
					Vector3 delta = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
					// Seven pressed frames move from the centre to centre + delta in sixths, then
					// a release follows. For "drag 60 0" the x offsets are 0, 10, 20 and so on up
					// to 60.
					for (int step = 0; step <= 6; step++) pointer.Enqueue(centre + delta * (step / 6f));
					pointer.Enqueue(null);
					break;
				case "click":
					// Takes the first button, among those FindObjectsOfType returns, whose name
					// matches. Its onClick runs directly, with no pointer frames.
					Button button = words.Length > 1 ? UnityEngine.Object.FindObjectsOfType(typeof(Button)).Cast<Button>().FirstOrDefault(b => b.name == words[1]) : null;
					if (button == null) Console.WriteLine("no active button " + (words.Length > 1 ? words[1] : string.Empty));
					else button.onClick.Invoke();
					break;
				case "yes":
				case "no":
					// Answers the dialog held in NativeDialog.Open, if any, with true for yes.
					if (NativeDialog.Open == null) Console.WriteLine("no dialog open");
					else NativeDialog.Open.Answer(words[0] == "yes");
					break;
				case "look":
					Look();
					break;
				default:
					Console.WriteLine("commands: tap, drag DX DY, click NAME, yes, no, look, quit");
					break;
			}
			return true;
		}

		static void Look()
		{
			Console.WriteLine("scene " + Engine.Scene);
			// Prints each object FindObjectsOfType returns. UI objects show their anchored
			// position, and others show world position and scale. After that come text (with
			// newlines escaped for Text), colours from Graphic, TextMeshPro and the renderer's
			// shared material, and button colours.
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>())
			{
				string line = "  " + go.name;
				RectTransform rect = go.transform as RectTransform;
				line += rect != null ? " at " + rect.anchoredPosition : " at " + go.transform.position + " scale " + go.transform.localScale;
				Text text = go.GetComponent<Text>();
				TextMeshPro mesh = go.GetComponent<TextMeshPro>();
				if (text != null) line += " text \"" + text.text.Replace("\n", "\\n") + "\"";
				if (mesh != null) line += " text \"" + mesh.text + "\"";
				Graphic graphic = go.GetComponent<Graphic>();
				Renderer renderer = go.GetComponent<Renderer>();
				if (graphic != null) line += " colour " + graphic.color;
				if (mesh != null) line += " colour " + mesh.color;
				if (renderer != null && renderer.sharedMaterial != null) line += " colour " + renderer.sharedMaterial.color;
				Button button = go.GetComponent<Button>();
				if (button != null) line += " button " + button.colors.normalColor + " pressed " + button.colors.pressedColor;
				Console.WriteLine(line);
			}
		}
	}
}
