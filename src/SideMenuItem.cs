/*
 * Holds a side menu entry's selected and not-selected state objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SideMenuItem : MonoBehaviour {

	public GameObject Selected;
	public GameObject NotSelected;
}
