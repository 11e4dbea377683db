/*
 * Stand-in for the networking library: one room held in memory, no network. The host sets the room
 * (its name, the local player, the master client and the others) with PhotonNetwork.SetRoom and
 * leaves it with LeaveRoom. Events and RPCs are not delivered: what is sent is kept in
 * PhotonNetwork.Sent and PhotonView.SentRpcs, and the host hands incoming events to the client
 * with LoadBalancingClient.Deliver.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code { get; set; }
        public int Sender { get; set; }
        public object CustomData { get; set; }
    }

    public struct SendOptions
    {
        public bool Reliability;
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
    }
}

namespace Photon.Realtime
{
    public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public class Player
    {
        public int ActorNumber { get; }
        public string NickName { get; set; }
        public Player(int actorNumber, string nickName) { ActorNumber = actorNumber; NickName = nickName; }
        public override string ToString() => "#" + ActorNumber + " '" + NickName + "'";
    }

    public class Room
    {
        public string Name { get; }
        /// <summary>Players by actor number.</summary>
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int MasterClientId { get; internal set; }
        public Room(string name) { Name = name; }
    }

    public class LoadBalancingClient
    {
        public event Action<EventData> EventReceived;
        /// <summary>Host side: hands an event that arrived in the room to every listener.</summary>
        public void Deliver(EventData ev) => EventReceived?.Invoke(ev);
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    public static class PhotonNetwork
    {
        /// <summary>The client; the host may replace it, as a reconnection does.</summary>
        public static LoadBalancingClient NetworkingClient { get; set; } = new LoadBalancingClient();
        public static bool OfflineMode { get; set; }
        public static Room CurrentRoom { get; private set; }
        public static Player LocalPlayer { get; private set; } = new Player(-1, "");
        public static bool InRoom => CurrentRoom != null;
        public static Player MasterClient =>
            CurrentRoom != null && CurrentRoom.Players.TryGetValue(CurrentRoom.MasterClientId, out Player p) ? p : null;
        public static bool IsMasterClient => OfflineMode || (InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber);

        /// <summary>Every event raised while in a room, in order.</summary>
        public static readonly List<(byte Code, object Content, RaiseEventOptions Options, SendOptions SendOptions)> Sent =
            new List<(byte, object, RaiseEventOptions, SendOptions)>();

        /// <summary>Host side: puts the local player in a room with the given master client and other players.</summary>
        public static void SetRoom(string roomName, Player local, Player master, params Player[] others)
        {
            var room = new Room(roomName) { MasterClientId = master.ActorNumber };
            room.Players[local.ActorNumber] = local;
            room.Players[master.ActorNumber] = master;
            foreach (Player p in others) room.Players[p.ActorNumber] = p;
            CurrentRoom = room;
            LocalPlayer = local;
        }

        public static bool LeaveRoom()
        {
            if (CurrentRoom == null) return false;
            CurrentRoom = null;
            return true;
        }

        /// <summary>Goes out only in a room; answers whether it did.</summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom) return false;
            Sent.Add((eventCode, eventContent, raiseEventOptions, sendOptions));
            return true;
        }
    }

    public class PhotonView : UnityEngine.MonoBehaviour
    {
        public int ViewID;
        /// <summary>Null for a scene object, which the master client controls.</summary>
        public Player Owner;
        public int OwnerActorNr => Owner != null ? Owner.ActorNumber : 0;

        /// <summary>Every RPC as sent (nothing is invoked).</summary>
        public readonly List<(string Method, RpcTarget Target, object[] Parameters)> SentRpcs =
            new List<(string, RpcTarget, object[])>();

        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            SentRpcs.Add((methodName, target, parameters));
    }

    public class MonoBehaviourPun : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}
