using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's analytics facade. No analytics service is wired in, so every call goes to the log.
/// </summary>
public static class FlurryWrapper {
	private static bool debugLog;

	public static void SetDebugLogEnabled(bool enabled) {
		debugLog = enabled;
	}

	public static void StartSession(string apiKey) {
		Debug.Log("[analytics] session started");
	}

	public static void LogEvent(string eventName, Dictionary<string, string> parameters) {
		var text = new List<string>();
		if(parameters != null) {
			foreach(var pair in parameters) text.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("[analytics] " + eventName + (text.Count > 0 ? " " + string.Join(", ", text.ToArray()) : string.Empty));
		if(debugLog) Debug.Log("[analytics] logged " + eventName);
	}
}
