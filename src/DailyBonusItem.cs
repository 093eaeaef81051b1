using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One day of the daily bonus panel; the three states are alternative visuals.
/// </summary>
public class DailyBonusItem : MonoBehaviour {

	public GameObject Normal;
	public GameObject Selected;
	public GameObject Completed;
	public Text DayText;
}
