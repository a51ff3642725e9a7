// Stand-in for Photon.Pun.MonoBehaviourPunCallbacks and PhotonView (Photon PUN 2): the callbacks base class
// registers itself with PhotonNetwork while enabled, as PUN does; a PhotonView knows the actor that
// instantiated it, and IsMine holds for the local player's objects (and scene objects on the master client).
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Implements only IConnectionCallbacks here; PUN's class also implements the matchmaking,
    /// in-room and lobby callback interfaces.
    /// </summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour, IConnectionCallbacks
    {
        public virtual void OnEnable()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
    }

    public class PhotonView : MonoBehaviour
    {
        // The actor that instantiated it; 0 for a scene object (controlled by the master client).
        internal int m_OwnerActorNr;

        public bool IsMine
        {
            get
            {
                int local = PhotonNetwork.LocalPlayer.ActorNumber;
                return m_OwnerActorNr == 0 ? PhotonNetwork.IsMasterClient : m_OwnerActorNr == local;
            }
        }
    }
}
