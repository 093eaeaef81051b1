// Stand-in for the Google Analytics V4 plugin (plugin not in the repository): nothing is sent;
// sessions and events are written to the log with Debug.Log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void StartSession()
	{
		Debug.Log("Analytics: session start");
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Debug.Log("Analytics event: " + builder);
	}
}
