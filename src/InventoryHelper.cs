/*
 * Wraps a single Inventory object in a serializable class with one field.
 */
using System;

[Serializable]
public class InventoryHelper
{
    public Inventory inventory;
}
