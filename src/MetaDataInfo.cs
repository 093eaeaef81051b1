/*
 * Holds, as serializable data, lists of Room, Item and Dialog.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MetaDataInfo
{
    public List<Room> rooms;
    public List<Item> items;
    public List<Dialog> dialogs;
}
