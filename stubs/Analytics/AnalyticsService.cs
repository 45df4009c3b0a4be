// Stand-in for the analytics service (not the service itself): it receives each event and logs it.
using UnityEngine;

namespace AnalyticsService
{
	public static class Events
	{
		public static void Send(string eventName, object value)
		{
			Debug.Log("Analytics event: " + eventName + " = " + value);
		}
	}
}
