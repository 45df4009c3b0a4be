// One short example for each public call that nothing in the game makes, on the engine stand-in:
//   http URL      fetches URL with Cordless.AsyncHttpGet
//   text STRING   renders a GUIText into a Texture2D with TextRenderer.AddJob
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Examples
{
	/// <summary>
	/// Has no members of its own. Http adds one to a new GameObject only so that the request has a
	/// MonoBehaviour on which to start its coroutine.
	/// </summary>
	public class ExampleRunner : MonoBehaviour { }

	public static class Program
	{
		public static int Main(string[] args)
		{
			// Points persistentDataPath at a folder under the system temp directory, so anything
			// written while an example runs lands there.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-examples");
			// Takes exactly two arguments. Any other count or first word prints the usage line and
			// exits with 2.
			if (args.Length == 2 && args[0] == "http") return Http(args[1]);
			if (args.Length == 2 && args[0] == "text") return Text(args[1]);
			Console.Error.WriteLine("usage: http URL | text STRING");
			return 2;
		}

		static int Http(string url)
		{
			Uri uri = new Uri(url);
			// Splits the URL into the two parts that AsyncHttp joins as host + path. The host part
			// is scheme and authority plus "/", and TrimStart drops the path's leading slash so
			// the join does not double it: a path of "/a/b?c=1" becomes "a/b?c=1".
			Cordless.AsyncHttpGet request = new Cordless.AsyncHttpGet(uri.GetLeftPart(UriPartial.Authority) + "/", uri.PathAndQuery.TrimStart('/'));
			request.Start(new GameObject("Example").AddComponent<ExampleRunner>());
			// Starts at -1 so that the first progress the request reports is printed. After that,
			// a line is printed only when the value changes.
			float progress = -1;
			while (request.State == Cordless.AsyncOperation.AsyncOperationState.Running)
			{
				Engine.Step();
				if (request.Progress != progress) Console.WriteLine("progress " + (progress = request.Progress));
				// Integer division makes this a 16 ms pause, which keeps the loop near 60 steps a
				// second.
				Thread.Sleep(1000 / 60);
			}
			Console.WriteLine("state " + request.State);
			Console.WriteLine(request.Error != null ? "error " + request.Error : "bytes " + request.Bytes.Length);
			// Exit code 0 needs both state Done and no error. An error, Aborted or Timeout gives
			// 1.
			return request.State == Cordless.AsyncOperation.AsyncOperationState.Done && request.Error == null ? 0 : 1;
		}

		static int Text(string text)
		{
			// Builds a small scene: an orthographic camera tagged MainCamera, an object holding
			// TextRenderer, and the GUIText to draw.
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.AddComponent<Camera>().orthographic = true;
			new GameObject("Text Renderer").AddComponent<TextRenderer>();

			GUIText guiText = new GameObject("Label").AddComponent<GUIText>();
			guiText.text = text;
			guiText.transform.position = new Vector3(0.1f, 0.9f, 0);
			TextRenderer.TextRendererJob job = new TextRenderer.TextRendererJob { guiText = guiText, texture2D = new Texture2D(256, 64) };
			TextRenderer.AddJob(job);

			int frames = 0;
			// There is no sleep here, so the 600-step limit counts engine steps, not real time.
			while (!job.done && frames < 600)
			{
				Engine.Step();
				frames++;
			}
			Console.WriteLine(job.done ? "done after " + frames + " frames" : "not done after " + frames + " frames");
			Console.WriteLine("texture " + job.texture2D.width + "x" + job.texture2D.height);
			// Printed after the loop, so these are the values the label holds once rendering has
			// finished or the step limit was reached.
			Console.WriteLine("GUIText \"" + guiText.text + "\" anchor " + guiText.anchor + ", alignment " + guiText.alignment + ", layer " + guiText.gameObject.layer + ", position " + guiText.transform.position);
			return job.done ? 0 : 1;
		}
	}
}
