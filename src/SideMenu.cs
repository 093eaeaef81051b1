/*
 * Switches which side menu item shows its selected look, remembering the previous choice in
 * _lastSelected; enabling or disabling the menu resets it to item zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class SideMenu : MonoBehaviour
{
    public List<SideMenuItem> Items;

    private int _lastSelected = 0;

    public void SelectItem(int index)
    {
        // Skipping a repeated index matters because the same item would otherwise be switched on
        // and then straight back off.
        if (_lastSelected != index)
        {
            Items[index].transform.SetAsLastSibling();
            Items[index].Selected.SetActive(true);
            Items[index].NotSelected.SetActive(false);

            Items[_lastSelected].Selected.SetActive(false);
            Items[_lastSelected].NotSelected.SetActive(true);
            _lastSelected = index;
        }
    }

    private void OnEnable()
    {
        SelectItem(0);
    }

    private void OnDisable()
    {
        SelectItem(0);
    }
}
