/*
 * Draws a GUIText into a Texture2D, one job at a time, through a hidden orthographic camera that
 * sees only the "TextRenderer" layer. AddJob starts a job at once when idle and otherwise queues
 * it. Update starts the next queued job once busy clears. Each job moves the text to the view
 * centre on that layer, waits for end of frame, and reads the pixels. It then restores the text's
 * settings and sets done. Awake must run before AddJob, which goes through the static instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TextRenderer : MonoBehaviour {
	static TextRenderer instance;

	public class TextRendererJob {
		public GUIText guiText;
		public Texture2D texture2D;
		/// <summary>
		/// Set false when drawing starts and true once texture2D holds the pixels, so callers can
		/// poll it.
		/// </summary>
		public bool done;
	}

	List<TextRendererJob> jobs;
	Camera textRendererCamera;
	/// <summary>
	/// Holds from the start of a draw to its end, so only one job draws at a time.
	/// </summary>
	bool busy;

	void Awake() {
		if (instance != null) {
			Debug.LogError ("Second instance of TextRenderer instantiated");
		}

		// A second instance only logs an error and still replaces the first as the one AddJob
		// uses.
		instance = this;

		jobs = new List<TextRendererJob> ();

		// Construct Camera
		GameObject cameraGameObject = new GameObject ();
		cameraGameObject.transform.parent = transform;
		cameraGameObject.transform.position = new Vector3 (0.0f, 0.0f, -10.0f);

		textRendererCamera = cameraGameObject.AddComponent<Camera> ();
		textRendererCamera.orthographic = true;
		// Half the configured screen height, so the view spans ScreenUnits.y units vertically.
		textRendererCamera.orthographicSize = Singleton<Configuration>.Instance.ScreenUnits.y / 2.0f;
		textRendererCamera.clearFlags = CameraClearFlags.SolidColor;
		// Transparent clear colour, so areas without text get zero alpha.
		textRendererCamera.backgroundColor = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		textRendererCamera.cullingMask = 1 << LayerMask.NameToLayer ("TextRenderer");
		
		cameraGameObject.AddComponent<GUILayer> ();
		cameraGameObject.name = "Camera";
		
		textRendererCamera.enabled = false;

	}

	void Start () {
	}

	void Update () {
		// Starts at most one queued job per frame, in the order the jobs were added.
		if (!busy && jobs.Count > 0) {
			TextRendererJob job = jobs [0];

			StartCoroutine (DrawTextCoroutine (job));

			jobs.RemoveAt (0);
		}
	}

	public static void AddJob(TextRendererJob job) {
		// StartCoroutine runs the draw up to its first yield at once, so busy is already true for
		// a second AddJob in the same frame, and that job is queued.
		if (!instance.busy) {
			// Draw now
			instance.StartCoroutine (instance.DrawTextCoroutine (job));
		} else {
			// Queue for later
			instance.jobs.Add (job);
		}
	}

	IEnumerator DrawTextCoroutine(TextRendererJob job) {
		busy = true;
		job.done = false;

		textRendererCamera.enabled = true;

		while (Camera.current == null) {
			yield return new WaitForEndOfFrame ();
		}

		textRendererCamera.targetTexture = RenderTexture.GetTemporary (job.texture2D.width, job.texture2D.height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 1);

		RenderTexture renderTexture = textRendererCamera.targetTexture;
		Rect rect = new Rect (0, 0, renderTexture.width, renderTexture.height);

		// Save variables
		bool currentGuiTextEnabled = job.guiText.enabled;
		job.guiText.enabled = true;

		TextAnchor currentGuiTextAnchor = job.guiText.anchor;
		job.guiText.anchor = TextAnchor.MiddleCenter;

		TextAlignment currentGuiTextAlignment = job.guiText.alignment;
		job.guiText.alignment = TextAlignment.Center;

		int currentLayer = job.guiText.gameObject.layer;
		job.guiText.gameObject.layer = LayerMask.NameToLayer("TextRenderer");

		Vector3 currentPosition = job.guiText.gameObject.transform.position;
		// GUIText positions are viewport fractions, so (0.5, 0.5) with centre anchor and alignment
		// puts the text in the middle of the texture.
		job.guiText.gameObject.transform.position = new Vector3(0.5f, 0.5f, 0.0f);
		yield return new WaitForEndOfFrame();

		RenderTexture currentActive = RenderTexture.active;
		// ReadPixels copies from the active render texture, so this one is made active for the
		// read and the previous one is restored afterwards.
		RenderTexture.active = renderTexture;

		job.texture2D.ReadPixels (rect, 0, 0);
		job.texture2D.Apply ();

		RenderTexture.active = currentActive;

		// Restore variables
		job.guiText.gameObject.transform.position = currentPosition;
		job.guiText.gameObject.layer = currentLayer;
		job.guiText.alignment = currentGuiTextAlignment;
		job.guiText.anchor = currentGuiTextAnchor;
		job.guiText.enabled = currentGuiTextEnabled;

		// Frees the temporary texture so the next job can get one matching its own size.
		RenderTexture.ReleaseTemporary(textRendererCamera.targetTexture);
		textRendererCamera.targetTexture = null;

		textRendererCamera.enabled = false;

		job.done = true;
		busy = false;
	}
}
