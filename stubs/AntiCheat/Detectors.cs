// Small working replacement for the anti-cheat toolkit's detectors (not the toolkit itself).
using System;
using System.Diagnostics;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		static Action detected;

		public static void StartDetection(Action callback) { detected = callback; }

		internal static void Report() { if (detected != null) detected(); }
	}

	/// <summary>About once a second compares the time passed on the monotonic clock with the time
	/// passed on the wall clock; when they drift apart by more than a second, it calls back.</summary>
	public class SpeedHackDetector : MonoBehaviour
	{
		static SpeedHackDetector instance;

		Action detected;
		Stopwatch monotonic;
		DateTime wallStart;

		public static void StartDetection(Action callback)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("Speed Hack Detector");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SpeedHackDetector>();
			}
			instance.detected = callback;
			instance.Restart();
		}

		void Restart()
		{
			monotonic = Stopwatch.StartNew();
			wallStart = DateTime.UtcNow;
		}

		void Update()
		{
			if (monotonic.Elapsed.TotalSeconds < 1) return;
			double drift = Math.Abs(monotonic.Elapsed.TotalSeconds - (DateTime.UtcNow - wallStart).TotalSeconds);
			Restart();
			if (drift > 1 && detected != null) detected();
		}
	}
}
