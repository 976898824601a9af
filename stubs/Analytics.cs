// Stand-in for Unity Analytics (UnityEngine.Analytics). There is no analytics service here: the
// events that the game sends are kept in order (for the host to read) and written to the console.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform
	}

	public static class Analytics
	{
		// host: the events received, each as "name {key=value, ...}".
		public static readonly List<string> events = new List<string>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
			events.Add(customEventName + " {" + data + "}");
			Debug.Log("Analytics.CustomEvent: " + events[events.Count - 1]);
			return AnalyticsResult.Ok;
		}
	}
}
