/*
 * Two tests that drive engine singletons by stepping frames through Game. The first queues two
 * text-rendering jobs and checks two things: after one frame only the first is done, and after the
 * second job renders, its GUIText keeps the state set on it beforehand. The second starts four
 * HTTP GETs against a local FileHost and checks how each one ends: done, 404, aborted or timed
 * out.
 */
using System.IO;
using Cordless;
using UnityEngine;
using Xunit;

public class ExampleCallTests
{
	/// <summary>
	/// Empty component whose only use is as the MonoBehaviour handed to AsyncHttpGet.Start.
	/// </summary>
	public class Runner : MonoBehaviour { }

	[Fact]
	public void TextRendererDrawsQueuedJobsIntoTheirTexturesAndRestoresTheGuiText()
	{
		Game.Start();
		new GameObject("Text Renderer").AddComponent<TextRenderer>();
		GUIText first = new GameObject("First").AddComponent<GUIText>();
		GUIText second = new GameObject("Second").AddComponent<GUIText>();
		// The second GUIText gets a non-default position, layer and enabled flag, so the asserts
		// at the end can show that rendering left them as they were.
		second.transform.position = new Vector3(0.2f, 0.3f, 0);
		second.gameObject.layer = 5;
		second.enabled = false;
		var one = new TextRenderer.TextRendererJob { guiText = first, texture2D = new Texture2D(64, 16) };
		var two = new TextRenderer.TextRendererJob { guiText = second, texture2D = new Texture2D(32, 8) };
		TextRenderer.AddJob(one);
		TextRenderer.AddJob(two);
		Engine.Step();
		Assert.True(one.done);
		// After a single step only the first queued job is done, so the queue is served in order,
		// across more than one frame.
		Assert.False(two.done);
		Game.Until(() => two.done);
		Assert.Equal(new Color(1, 1, 1, 0), two.texture2D.GetPixel(31, 7));
		Assert.Equal(TextAnchor.UpperLeft, second.anchor);
		Assert.Equal(TextAlignment.Left, second.alignment);
		Assert.Equal(5, second.gameObject.layer);
		Assert.Equal(new Vector3(0.2f, 0.3f, 0), second.transform.position);
		Assert.False(second.enabled);
	}

	/// <summary>
	/// Each request gets its own new Runner GameObject, and the timeout defaults to 30 seconds.
	/// </summary>
	static AsyncHttpGet Get(string host, string path, float timeout = 30)
	{
		AsyncHttpGet request = new AsyncHttpGet(host, path) { timeout = timeout };
		request.Start(new GameObject("Runner").AddComponent<Runner>());
		return request;
	}

	[Fact]
	public void AsyncHttpGetEndsDoneAbortedOrTimedOut()
	{
		Game.Start();
		string folder = Path.Combine(Game.Root, "http");
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, "file"), new byte[1234]);
		using (FileHost host = new FileHost(folder))
		{
			AsyncHttpGet done = Get(host.Url, "file");
			AsyncHttpGet missing = Get(host.Url, "missing");
			// FileHost waits 3000 ms before answering any path ending in "slow", so the aborted
			// request is cut short by Abort and the late one by its 0.2 s timeout, long before a
			// reply arrives.
			AsyncHttpGet aborted = Get(host.Url, "slow");
			AsyncHttpGet late = Get(host.Url, "slow", 0.2f);
			aborted.Abort();
			// The aborted request is left out of the wait because Abort was already called on it
			// just above.
			Game.Until(() => done.State != AsyncOperation.AsyncOperationState.Running && missing.State != AsyncOperation.AsyncOperationState.Running && late.State != AsyncOperation.AsyncOperationState.Running);
			Assert.Equal(AsyncOperation.AsyncOperationState.Done, done.State);
			Assert.Equal(1f, done.Progress);
			Assert.Equal(1234, done.Bytes.Length);
			// A 404 reply still ends in Done; the status shows up only at the start of Error.
			Assert.Equal(AsyncOperation.AsyncOperationState.Done, missing.State);
			Assert.StartsWith("404", missing.Error);
			Assert.Equal(AsyncOperation.AsyncOperationState.Aborted, aborted.State);
			Assert.Equal(0f, aborted.Progress);
			Assert.Equal(AsyncOperation.AsyncOperationState.Timeout, late.State);
		}
	}
}
