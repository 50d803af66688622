/*
 * Checks that RoomInfo reads a federation room out of a Hashtable of snake_case keys. Typed
 * properties unbox the stored values, Members and Owner wrap the nested member Hashtables as
 * RoomPlayerInfo, and only the keys passed in the optional list become CustomProperties. Room
 * stores the first member's own Hashtable under "owner", so a write through one wrapper shows in
 * the other. The last test runs Utils.GetCustomProperties on a HostInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElraLix.Federation;
using Xunit;

namespace GartaNix.Tests
{
    public class FederationTests
    {
        private static Hashtable Member(string name)
        {
            return new Hashtable { { "credential", "cred-" + name }, { "fed_id", "fed-" + name }, { "client_id", "client" }, { "name", name } };
        }

        /// <summary>
        /// Needs at least one member: owner reads members[0], which throws IndexOutOfRangeException
        /// when the call passes no members.
        /// </summary>
        private static Hashtable Room(params Hashtable[] members)
        {
            return new Hashtable
            {
                { "lobby_tcp_port", 7000 }, { "lobby_port", 7001 }, { "lobby_http_port", 7002 }, { "creator_datacenter", "eu" },
                { "pid", "pid" }, { "available_slots", 2 }, { "id", "room-1" }, { "capacity", 4 }, { "member_count", members.Length },
                { "full", false }, { "server_type", "lobby" }, { "client_id", "client" }, { "name", "Arena" },
                { "created", "today" }, { "pport", "7003" }, { "members", new List<object>(members) }, { "owner", members[0] },
                { "level", 12 },
            };
        }

        [Fact]
        public void RoomFromPropertyMapGivesTypedValuesMembersAndOwner()
        {
            // Only "level" is named, so it is the one custom property.
            RoomInfo room = new RoomInfo(Room(Member("alice"), Member("bob")), new[] { "level" });

            Assert.Equal(7000, room.LobbyTcpPort);
            Assert.Equal("room-1", room.Id);
            Assert.False(room.Full);
            Assert.Equal(new[] { "alice", "bob" }, Array.ConvertAll(room.Members, m => m.Name));
            Assert.Equal("cred-alice", room.Owner.Credential);
            Assert.Equal(12, room.CustomProperties["level"]);
            Assert.Contains("credential : cred-bob fed id : fed-bob client id : client name : bob", room.ToString());
        }

        [Fact]
        public void TypedGettersFailOnMissingKeyOrOtherBoxedType()
        {
            Hashtable map = Room(Member("alice"));
            map.Remove("capacity");
            // Unboxing the removed key's null as int throws NullReferenceException, and unboxing a
            // boxed long as int throws InvalidCastException.
            map["lobby_port"] = 7001L;
            RoomInfo room = new RoomInfo(map);

            Assert.Throws<NullReferenceException>(() => room.Capacity);
            Assert.Throws<InvalidCastException>(() => room.LobbyPort);
            Assert.Throws<InvalidCastException>(() => room.ToString());
            // With no key list, no key counts as custom.
            Assert.Empty(room.CustomProperties);
        }

        [Fact]
        public void SettersWriteThroughAndMembersAreACopy()
        {
            Hashtable alice = Member("alice");
            RoomInfo room = new RoomInfo(Room(alice));

            room.Members[0].Name = "Alicia";
            room.Members[0].Credential = "new-cred";
            // The setter writes into the member Hashtable that the test still holds.
            Assert.Equal("Alicia", alice["name"]);
            // Owner wraps that same Hashtable, so it sees the new credential.
            Assert.Equal("new-cred", room.Owner.Credential);

            RoomPlayerInfo[] members = room.Members;
            // Members builds a new array on each read, so clearing a slot in one copy leaves the
            // room's members intact.
            members[0] = null;
            Assert.NotNull(room.Members[0]);
        }

        [Fact]
        public void CustomPropertiesByReflectionTakeOnlyDeclaredPublicFields()
        {
            Dictionary<string, object> props = Utils.GetCustomProperties(new HostInfo { hostname = "127.0.0.1", port = 8080 });

            // Two public fields give exactly two entries, and port keeps its boxed int.
            Assert.Equal(2, props.Count);
            Assert.Equal(8080, props["port"]);
        }
    }
}
