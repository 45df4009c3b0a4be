// Stand-ins for the native plug-ins' device features (not the plug-ins themselves): preloaders,
// the rating page and the share sheets log what they show.
using UnityEngine;

public static class AndroidNativeUtility
{
	public static void ShowPreloader(string title, string message) { Debug.Log("Preloader shown: " + message); }
	public static void HidePreloader() { Debug.Log("Preloader hidden"); }
	public static void OpenAppRatingPage(string url) { Debug.Log("Rating page opened: " + url); }
}

public static class IOSNativeUtility
{
	public static void ShowPreloader() { Debug.Log("Preloader shown"); }
	public static void HidePreloader() { Debug.Log("Preloader hidden"); }
}

public static class AndroidSocialGate
{
	/// <summary>
	/// Ignores packageNamePattern, which the plug-in uses to filter target apps.
	/// </summary>
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
	{
		Debug.Log("Share sheet (Android) " + caption + ": " + message + " " + ImageText(texture));
	}

	internal static string ImageText(Texture2D texture)
	{
		return texture == null ? "[no image]" : "[image " + texture.width + "x" + texture.height + "]";
	}
}

public class IOSSocialManager
{
	public static readonly IOSSocialManager instance = new IOSSocialManager();

	public void ShareMedia(string text, Texture2D texture)
	{
		Debug.Log("Share sheet (iOS): " + text + " " + AndroidSocialGate.ImageText(texture));
	}
}
