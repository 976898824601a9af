// Stand-in for Unity Analytics (UnityEngine.Analytics). There is no analytics service here: an
// event goes to the console and is reported as not sent.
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
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
			Debug.Log("Analytics.CustomEvent (not sent, no analytics service): " + customEventName + " {" + data + "}");
			return AnalyticsResult.NotInitialized;
		}
	}
}
