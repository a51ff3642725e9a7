// Stand-in for Photon.Realtime (Photon's room and player model and callback interfaces): nobody else is ever
// online, so a room holds only the local player, who is its master client. Property changes go to the server
// and come back on a later frame (PhotonNetwork delivers them), as Photon sets them only on the server's echo.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; } = -1;
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();

        /// <summary>In a room the change reaches every player on a later frame; outside one it is set at once.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
                return false;
            var changes = PhotonNetwork.Copy(propertiesToSet);
            if (PhotonNetwork.CurrentRoom == null)
            {
                PhotonNetwork.Merge(CustomProperties, changes);
                return true;
            }
            return PhotonNetwork.SendToRoom(() =>
            {
                PhotonNetwork.Merge(CustomProperties, changes);
                PhotonNetwork.Call<MonoBehaviourPunCallbacks>(t => t.OnPlayerPropertiesUpdate(this, changes));
            });
        }
    }

    public class Room
    {
        internal readonly List<Player> m_Players = new List<Player>();
        internal int m_MasterClientId;

        internal Room(RoomOptions options)
        {
            if (options != null && options.CustomRoomProperties != null)
                PhotonNetwork.Merge(CustomProperties, PhotonNetwork.Copy(options.CustomRoomProperties));
        }

        public int PlayerCount { get { return m_Players.Count; } }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>The change reaches every player in the room on a later frame.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0 || PhotonNetwork.CurrentRoom != this)
                return false;
            var changes = PhotonNetwork.Copy(propertiesToSet);
            return PhotonNetwork.SendToRoom(() =>
            {
                PhotonNetwork.Merge(CustomProperties, changes);
                PhotonNetwork.Call<MonoBehaviourPunCallbacks>(t => t.OnRoomPropertiesUpdate(changes));
            });
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }

    public class TypedLobby
    {
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public enum ReceiverGroup
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }

    public enum DisconnectCause
    {
        DisconnectByClientLogic = 1
    }

    public class RegionHandler
    {
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }
}
