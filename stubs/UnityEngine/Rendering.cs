// Stand-in for the Unity engine (not Unity itself): cameras, textures and WWW. Rendering is a
// stand-in too: a camera fills its target texture with its background colour. PNG goes through
// BigGustave; WWW does a real HTTP GET or reads a file:// URL in the background.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BigGustave;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		/// <summary>The camera that rendered last.</summary>
		public static Camera current { get; private set; }

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Always maps as an unrotated orthographic camera, whatever orthographic holds, and adds
		/// position.z as a plain z offset. Unity uses the perspective projection when orthographic
		/// is false and accounts for the camera's rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = 2 * orthographicSize / pixelHeight;
			Vector3 camera = transform.position;
			return new Vector3(camera.x + (position.x - pixelWidth / 2f) * unitsPerPixel, camera.y + (position.y - pixelHeight / 2f) * unitsPerPixel, camera.z + position.z);
		}

		internal void Render()
		{
			if (targetTexture != null) Array.Fill(targetTexture.pixels, backgroundColor);
			current = this;
		}
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0 }

	public enum RenderTextureReadWrite { Default }

	public class RenderTexture : Object
	{
		internal Color[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public int width { get; private set; }
		public int height { get; private set; }

		public static RenderTexture active { get; set; }

		public bool Create() { return true; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	/// <summary>Pixels are kept bottom row first, as in Unity.</summary>
	public class Texture2D : Object
	{
		Color[] pixels;
		readonly TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public int width { get; private set; }
		public int height { get; private set; }

		/// <summary>
		/// An x or y outside the texture indexes past the row or past the array here. Unity instead
		/// clamps or repeats the coordinate by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }

		/// <summary>Copies the source rectangle of RenderTexture.active to (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx < from.width && sy < from.height && dx < width && dy < height) pixels[dy * width + dx] = from.pixels[sy * from.width + sx];
				}
		}

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			bool alpha = format == TextureFormat.ARGB32 || format == TextureFormat.RGBA32;
			PngBuilder builder = PngBuilder.Create(width, height, alpha);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					builder.SetPixel(new Pixel(c.r, c.g, c.b, alpha ? c.a : (byte)255, false), x, height - 1 - y);
				}
			using (MemoryStream stream = new MemoryStream())
			{
				builder.Save(stream);
				return stream.ToArray();
			}
		}

		/// <summary>Replaces size and pixels with the PNG's; other bytes leave the texture as it was.</summary>
		internal bool LoadPng(byte[] bytes)
		{
			Png png;
			try { png = Png.Open(bytes); }
			catch (Exception) { return false; }
			width = png.Width;
			height = png.Height;
			pixels = new Color[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Pixel p = png.GetPixel(x, height - 1 - y);
					pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			return true;
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly string url;
		volatile bool done;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(Fetch);
		}

		public bool isDone { get { return done; } }
		public float progress { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }

		/// <summary>
		/// Bytes that are not a PNG, JPG included, leave the texture unchanged here. Unity decodes
		/// JPG too and turns invalid data into a small question-mark image.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D texture) { texture.LoadPng(bytes); }

		/// <summary>Nothing is held to release: each fetch already closes its response and stream.</summary>
		public void Dispose() { }

		async Task Fetch()
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) bytes = await File.ReadAllBytesAsync(url.Substring("file://".Length));
				else
				{
					using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
					{
						if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
						long total = response.Content.Headers.ContentLength ?? 0;
						using (Stream stream = await response.Content.ReadAsStreamAsync())
						using (MemoryStream received = new MemoryStream())
						{
							byte[] buffer = new byte[16384];
							int read;
							while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
							{
								received.Write(buffer, 0, read);
								if (total > 0) progress = Math.Min(0.99f, (float)received.Length / total);
							}
							bytes = received.ToArray();
						}
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
				bytes = new byte[0];
			}
			progress = 1;
			done = true;
		}
	}
}
