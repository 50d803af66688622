/*
 * Fills a Hashtable keyed by federation field names, nests the two member records as Hashtables in
 * a List<object>, passes it to RoomInfo with a key array naming "level", then prints the room and
 * the value that CustomProperties returns for "level".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElraLix.Federation;

// Builds a room from a federation property map with two members and prints it.
public static class Program
{
    public static void Main()
    {
        Hashtable alice = new Hashtable { { "credential", "cred-alice" }, { "fed_id", "fed-1" }, { "client_id", "client-1" }, { "name", "Alice" } };
        Hashtable bob = new Hashtable { { "credential", "cred-bob" }, { "fed_id", "fed-2" }, { "client_id", "client-1" }, { "name", "Bob" } };
        // Capacity 4 less the two members matches available_slots 2, and owner refers to the same
        // alice Hashtable object that is also the first member.
        Hashtable map = new Hashtable
        {
            { "lobby_tcp_port", 7000 }, { "lobby_port", 7001 }, { "lobby_http_port", 7002 }, { "creator_datacenter", "eu" },
            { "pid", "pid-1" }, { "available_slots", 2 }, { "id", "room-1" }, { "capacity", 4 }, { "member_count", 2 },
            { "full", false }, { "server_type", "lobby" }, { "client_id", "client-1" }, { "name", "Arena" },
            { "created", "2026-12-13" }, { "pport", "7003" }, { "members", new List<object> { alice, bob } }, { "owner", alice },
            { "level", 12 },
        };
        RoomInfo room = new RoomInfo(map, new[] { "level" });
        Console.WriteLine(room);
        Console.WriteLine("level : " + room.CustomProperties["level"]);
    }
}
