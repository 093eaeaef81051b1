/*
 * Holds, as serializable data, a list of Item and a list of Room.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Inventory
{
    public List<Item> items;
    public List<Room> rooms;
}
