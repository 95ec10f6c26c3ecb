using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays through the host's typed commands, as a player would, and keeps the log.
/// </summary>
static class Play
{
    public static readonly List<string> Log = new List<string>();

    static Play()
    {
        Application.logMessageReceived += (message, stackTrace, type) => Log.Add(type + ": " + message);
    }

    public static string Do(params string[] lines) => string.Concat(lines.Select(Host.Execute));

    /// <summary>A fresh start, run through loading to the main menu.</summary>
    public static void Start()
    {
        Log.Clear();
        Host.Start();
        Do("frames 15");
    }

    public static void Lobby(string room = "Cove") =>
        Do("click Play", "frames 2", "click OpenCreateRoom", "type RoomName " + room, "click Create", "frames 2");

    /// <summary>From the main menu to a launched match with two peers in the room.</summary>
    public static void Match()
    {
        Lobby();
        Do("peer join Cove P2", "peer join Cove P3", "frames 2", "click Launch", "frames 5");
    }

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static CharacterBrain Me => CharacterBrain.PlayerBrain;
    public static ShipBrain Ship => ShipBrain.PlayerShip;

    /// <summary>Walks the crew member along the ship's axes, x first, a tenth of a unit a frame.</summary>
    public static void Walk(float dx, float dy)
    {
        Do("hold " + (dx < 0 ? "A" : "D"), "frames " + Mathf.RoundToInt(Math.Abs(dx) * 10), "release A D");
        Do("hold " + (dy < 0 ? "S" : "W"), "frames " + Mathf.RoundToInt(Math.Abs(dy) * 10), "release W S");
    }

    public static void WalkTo(string deckObject)
    {
        var to = Ship.transform.FindChild(deckObject).localPosition - Me.transform.localPosition;
        Walk(to.x, to.y);
    }
}
