/*
 * Provides rating and sharing as a singleton. Awake picks the platform's share text and sizes a
 * screenshot texture to the screen minus the ad banner height. It also sets up a disabled camera
 * that copies the main camera's projection and renders into an off-screen RenderTexture.
 * CaptureScreenshot turns that camera on for one frame, and SaveCapturedScreenshot then crops out
 * the ad strip and writes a PNG file. Share later loads that file and passes it with the text to
 * the Android or iOS native share. If the file cannot be loaded, sharing still goes ahead with a
 * null image.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System;

public class Social : Singleton<Social>
{
	private const string SCREENSHOT_FILENAME = "Share.png";
	
	private string shareText = string.Empty;
	private Camera shareCamera;
	private RenderTexture renderTexture;
	private Texture2D screenshot;
	
	protected Social(){}

	void Awake()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			shareText = Singleton<Configuration>.Instance.ShareTextAndroid;
		}
		else
		{
			shareText = Singleton<Configuration>.Instance.ShareTextApple;
		}
		
		// The ad height is rounded to whole pixels because that many rows are left out of the
		// screenshot.
		int adHeight = Mathf.RoundToInt(Singleton<MobileAds>.Instance.AdPixels.y);
		screenshot = new Texture2D(Screen.width, Screen.height - adHeight, TextureFormat.RGB24, false);
		renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
		renderTexture.Create();
		
		GameObject cameraObject = new GameObject();
		cameraObject.transform.parent = transform;
		cameraObject.name = "Camera - Share";
		
		shareCamera = cameraObject.AddComponent<Camera>();
		shareCamera.orthographic = Camera.main.orthographic;
		shareCamera.orthographicSize = Camera.main.orthographicSize;
		shareCamera.clearFlags = Camera.main.clearFlags;
		// Kept disabled so it renders only during the frame that CaptureScreenshotCoroutine turns
		// it on.
		shareCamera.enabled = false;
		shareCamera.targetTexture = renderTexture;
	}

	public void Rate()
	{
		if(Singleton<Configuration>.Instance.ShowRateDialog)
		{
			// The ShowRateDialog setting decides whether to ask first or open the rating page
			// directly.
			Dialog.ShowDialog("Rate Sliced!", null, "Rate", "Cancel", OnRateDialogClose);
		}
		else
		{
			Singleton<Analytics>.Instance.TrackRate(true);
			AndroidNativeUtility.OpenAppRatingPage("market://details?id=com.EvroTia.Sliced");
		}
	}
	
	private void OnRateDialogClose(Dialog.Result result)
	{
		// Results other than Yes and No are ignored and not tracked.
		switch(result)
		{
		case Dialog.Result.Yes:
			Singleton<Analytics>.Instance.TrackRate(true);
			AndroidNativeUtility.OpenAppRatingPage("market://details?id=com.EvroTia.Sliced");
			break;
		case Dialog.Result.No:
			Singleton<Analytics>.Instance.TrackRate(false);
			break;
		}
	}
	
	public void Share()
	{
		StartCoroutine(ShareCoroutine());
	}
	
	private IEnumerator ShareCoroutine()
	{
		WWW www = new WWW("file://" + Application.persistentDataPath + "/" + SCREENSHOT_FILENAME);
		yield return www;
		
		Texture2D shareImage = null;
		
		if(string.IsNullOrEmpty(www.error))
		{
			// LoadImageIntoTexture resizes this 4x4 placeholder to the loaded image. Any side
			// still equal to 4 is treated as a failed load, which also rejects a real image with a
			// 4-pixel side.
			shareImage = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(shareImage);
			
			if(shareImage.width == 4 || shareImage.height == 4)
			{
				Debug.LogError("www succeeded but image failed to load");
				shareImage = null;
			}
		}
		else
		{
			Debug.LogError("Share www.error: " + www.error);
		}

		if(Application.platform == RuntimePlatform.Android)
		{
			AndroidSocialGate.StartShareIntent("Share", shareText, shareImage, string.Empty);
		}
		else
		{
			IOSSocialManager.instance.ShareMedia(shareText, shareImage);
		}
	}

	public void CaptureScreenshot()
	{
		StartCoroutine(CaptureScreenshotCoroutine());
	}
	
	private IEnumerator CaptureScreenshotCoroutine()
	{
		// Only the main camera's position and background color are copied at capture time;
		// rotation is not.
		shareCamera.backgroundColor = Camera.main.backgroundColor;
		shareCamera.transform.position = Camera.main.transform.position;
		
		shareCamera.enabled = true;

		// Guarantee a complete frame before we capture the texture
		yield return new WaitForEndOfFrame();

		shareCamera.enabled = false;
	}
	
	public void SaveCapturedScreenshot()
	{
		int adHeight = Mathf.RoundToInt(Singleton<MobileAds>.Instance.AdPixels.y);
		
		// Resize the textures if necessary
		if(screenshot.height != Screen.height - adHeight)
		{
			screenshot = new Texture2D(Screen.width, Screen.height - adHeight, TextureFormat.RGB24, false);
		}
		
		// ReadPixels reads from the active render texture, so the share target is swapped in and
		// the previous one is restored afterwards.
		RenderTexture prev = RenderTexture.active;
		RenderTexture.active = renderTexture;
		// Starts reading at y = adHeight, which leaves out the bottom strip where the banner sits.
		screenshot.ReadPixels(new Rect(0, adHeight, Screen.width, Screen.height - adHeight), 0, 0);
		RenderTexture.active = prev;

		byte[] pngData = screenshot.EncodeToPNG();

		try
		{
			// A failed write is logged rather than thrown, and Share then falls back to a null
			// image.
			File.WriteAllBytes(Application.persistentDataPath + "/" + SCREENSHOT_FILENAME, pngData);
		}
		catch(Exception exception)
		{
			Debug.LogError(exception.Message);
		}
	}
}
