// Stand-in for Unity Ads (an ad service, not rebuilt): it is ready once initialised and logs the
// ads it is asked to show.
using UnityEngine;

namespace UnityEngine.Advertisements
{
	public class ShowOptions { }

	public static class Advertisement
	{
		public enum DebugLevel { None, Info }

		static bool initialized;

		public static bool isSupported { get { return true; } }
		public static bool allowPrecache;
		public static DebugLevel debugLevel;

		public static void Initialize(string appId, bool testMode)
		{
			initialized = true;
			Debug.Log("UnityAds: initialised with game id " + appId);
		}

		public static bool isReady(string zoneId) { return initialized; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("UnityAds: showing an ad in zone " + zoneId);
		}
	}
}
