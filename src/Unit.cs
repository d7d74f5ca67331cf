/*
 * Stores an item's place on a grid, shifting the given coordinates by the grid's mapRadius before
 * storing them or passing them on. Moving and removal are both handed to the grid object.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.Sockets;
using UnityEngine;
using Lidgren.Network;
using TGServer.Server.Commands;
using TGServer.Server.Managers;
using TGServer.Server.Util;
using TGServer.Library.Utils;

public class Unit {
    private Grid grid;
    public TGServer.Item UserData;
    public Unit (Grid _grid, float x, float y, float _mapRadius, TGServer.Item userdata) {
        UserData = userdata;
        grid = _grid;
        // With a mapRadius of 100, an x of -30 is stored as 70.
        X = x + grid.mapRadius;
        Y = y + grid.mapRadius;
        Prev = null;
        Next = null;

    }

    public float X { get; set; }
    public float Y { get; set; }
    public Unit Prev { get; set; }
    public Unit Next { get; set; }
    public void Move (float x, float y) {
        grid.Move (this, x + grid.mapRadius, y + grid.mapRadius);
    }
    internal void Remove () {
        // The item reference is cleared before the grid removes this unit.
        UserData = null;
        grid.Remove (this);
    }
}
