// Stand-in for Unity Analytics (UnityEngine.Analytics): CustomEvent prints the event to the console.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("Analytics: " + customEventName + " {" + (eventData == null ? "" : string.Join(",", eventData.Select(kv => kv.Key + "=" + kv.Value))) + "}");
		}
	}
}
