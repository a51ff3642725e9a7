// Stand-in for Photon.Pun.PhotonNetwork (Photon PUN 2, a game server: not rebuilt): nobody else is ever online.
// Connecting reaches the master server 0.5 s later; JoinRandomRoom finds no room; CreateRoom joins the local
// player alone, as master client. Every answer, event and property change arrives on a later frame, in order,
// through a hidden DontDestroyOnLoad driver (PhotonMono), as PUN dispatches on its service calls; events and
// properties reach the local player when it is among the receivers. Instantiate/Destroy act locally, and
// leaving the room destroys what was instantiated, as PUN's room clean-up does.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        const float ConnectSeconds = 0.5f;
        const short NoRandomMatchFound = 32760;

        enum State { Disconnected, Connecting, ConnectedToMaster, Joining, Joined, Disconnecting }

        class Pending
        {
            public int Frame;
            public float Due;
            public Action Run;
        }

        static State s_State;
        static Room s_Room;
        static Player s_LocalPlayer = new Player();
        static PhotonHandler s_Handler;
        static readonly List<Pending> s_Queue = new List<Pending>();
        static readonly List<object> s_Targets = new List<object>();
        static readonly List<GameObject> s_Instantiated = new List<GameObject>();

        static PhotonNetwork()
        {
            EngineLoop.OnReset += () =>
            {
                s_State = State.Disconnected;
                s_Room = null;
                s_LocalPlayer = new Player();
                s_Handler = null;
                s_Queue.Clear();
                s_Targets.Clear();
                s_Instantiated.Clear();
                GameVersion = null;
            };
        }

        public static string GameVersion { get; set; }

        public static bool IsConnected { get { return s_State != State.Disconnected; } }
        public static Room CurrentRoom { get { return s_Room; } }
        public static Player LocalPlayer { get { return s_LocalPlayer; } }
        public static bool IsMasterClient { get { return s_Room != null && s_Room.m_MasterClientId == s_LocalPlayer.ActorNumber; } }
        public static Player[] PlayerList { get { return s_Room == null ? new Player[0] : s_Room.m_Players.ToArray(); } }
        public static Player[] PlayerListOthers { get { return s_Room == null ? new Player[0] : s_Room.m_Players.FindAll(p => p != s_LocalPlayer).ToArray(); } }

        /// <summary>The server's clock in milliseconds (the engine's real time here).</summary>
        public static int ServerTimestamp { get { return (int)Math.Round(Time.unscaledTime * 1000.0); } }

        public static bool ConnectUsingSettings()
        {
            if (s_State != State.Disconnected)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + s_State);
                return false;
            }
            s_State = State.Connecting;
            // No server is contacted and the settings and GameVersion are not read; the state
            // simply turns to ConnectedToMaster half a second later through the queue.
            Schedule(ConnectSeconds, () =>
            {
                s_State = State.ConnectedToMaster;
                Call<IConnectionCallbacks>(t => t.OnConnected());
                Call<IConnectionCallbacks>(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static void Disconnect()
        {
            if (s_State == State.Disconnected || s_State == State.Disconnecting)
                return;
            s_State = State.Disconnecting;
            s_Queue.Clear();
            CleanupInstantiated();
            Schedule(0f, () =>
            {
                s_State = State.Disconnected;
                s_Room = null;
                s_LocalPlayer.ActorNumber = -1;
                Call<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, int expectedMaxPlayers)
        {
            if (!OnMaster("JoinRandomRoom"))
                return false;
            s_State = State.Joining;
            // The expected properties and player count are ignored: no room ever exists, so the
            // join fails on a later frame with PUN's no-match code.
            Schedule(0f, () =>
            {
                s_State = State.ConnectedToMaster;
                Call<MonoBehaviourPunCallbacks>(t => t.OnJoinRandomFailed(NoRandomMatchFound, "No match found"));
            });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null)
        {
            if (!OnMaster("CreateRoom"))
                return false;
            s_State = State.Joining;
            // The room name, lobby and MaxPlayers are not used; only the custom room properties
            // reach the new room.
            Schedule(0f, () =>
            {
                var room = new Room(roomOptions);
                s_LocalPlayer.ActorNumber = 1;
                room.m_Players.Add(s_LocalPlayer);
                room.m_MasterClientId = s_LocalPlayer.ActorNumber;
                s_Room = room;
                s_State = State.Joined;
                // Only OnJoinedRoom is called, where PUN first calls OnCreatedRoom for the client
                // that created the room.
                Call<MonoBehaviourPunCallbacks>(t => t.OnJoinedRoom());
            });
            return true;
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (s_State != State.Joined || eventCode >= 200)
            {
                Debug.LogWarning("RaiseEvent(" + eventCode + ") failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
                return false;
            }
            // Only a copy for the local player is delivered, and sendOptions is unused; with the
            // default Others, or MasterClient when the local player is not master, nothing arrives
            // yet the call still returns true.
            var receivers = raiseEventOptions == null ? ReceiverGroup.Others : raiseEventOptions.Receivers;
            bool toMe = receivers == ReceiverGroup.All || (receivers == ReceiverGroup.MasterClient && IsMasterClient);
            if (!toMe)
                return true;
            var photonEvent = new EventData { Code = eventCode };
            photonEvent.Parameters[EventData.SenderKey] = s_LocalPlayer.ActorNumber;
            if (eventContent != null)
                photonEvent.Parameters[EventData.CustomDataKey] = eventContent is Hashtable table ? Copy(table) : eventContent;
            return SendToRoom(() => Call<IOnEventCallback>(t => t.OnEvent(photonEvent)));
        }

        /// <summary>Loads the Resources prefab and instantiates it, owned by the local player.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (s_State != State.Joined)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current state: " + s_State);
                return null;
            }
            var prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("DefaultPool failed to load \"" + prefabName + "\". Make sure it's in a \"Resources\" folder.");
                return null;
            }
            // A prefab without a PhotonView gets one added to the loaded prefab itself, where PUN
            // refuses to instantiate such a prefab.
            var view = prefab.GetComponent<PhotonView>() ?? prefab.AddComponent<PhotonView>();
            // The owner is set on the prefab before copying so the copy carries it from the start,
            // then reset in the finally block so the prefab keeps no owner. No view ID is
            // allocated, unlike PUN.
            view.m_OwnerActorNr = s_LocalPlayer.ActorNumber;
            GameObject go;
            try
            {
                go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            }
            finally
            {
                view.m_OwnerActorNr = 0;
            }
            s_Instantiated.Add(go);
            return go;
        }

        public static void Destroy(PhotonView targetView)
        {
            if (targetView == null)
            {
                Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
                return;
            }
            Destroy(targetView.gameObject);
        }

        /// <summary>Destroys an object the local player controls (anything, outside a room).</summary>
        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null)
            {
                Debug.LogError("Failed to 'network-remove' GameObject because it's null.");
                return;
            }
            var view = targetGo.GetComponentInChildren<PhotonView>(true);
            if (view == null)
            {
                Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
                return;
            }
            if (s_State == State.Joined && !view.IsMine)
            {
                Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor MasterClient taking over for owner who left: " + view);
                return;
            }
            s_Instantiated.Remove(targetGo);
            UnityEngine.Object.Destroy(targetGo);
        }

        public static void AddCallbackTarget(object target)
        {
            if (target is PhotonView || s_Targets.Contains(target))
                return;
            s_Targets.Add(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            s_Targets.Remove(target);
        }

        // ---- internals ----

        static bool OnMaster(string operation)
        {
            if (s_State == State.ConnectedToMaster)
                return true;
            Debug.LogError(operation + " failed. Client is not on the Master Server or not ready for operations (State: " + s_State + "). Wait for callback: OnConnectedToMaster.");
            return false;
        }

        /// <summary>Sends a message through the room: it arrives on a later frame if the client is still there.</summary>
        internal static bool SendToRoom(Action arrive)
        {
            if (s_State != State.Joined)
                return false;
            var room = s_Room;
            Schedule(0f, () =>
            {
                if (s_Room == room && s_State == State.Joined)
                    arrive();
            });
            return true;
        }

        static void Schedule(float delay, Action run)
        {
            if (s_Handler == null)
            {
                var go = new GameObject("PhotonMono");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Handler = go.AddComponent<PhotonHandler>();
            }
            s_Queue.Add(new Pending { Frame = Time.frameCount, Due = Time.unscaledTime + delay, Run = run });
        }

        /// <summary>Delivers, in order, what has arrived by now (called by the driver each frame).</summary>
        internal static void Dispatch()
        {
            while (s_Queue.Count > 0)
            {
                var next = s_Queue[0];
                if (next.Frame >= Time.frameCount || next.Due > Time.unscaledTime)
                    return;
                s_Queue.RemoveAt(0);
                next.Run();
            }
        }

        internal static void Call<T>(Action<T> callback) where T : class
        {
            foreach (var target in s_Targets.ToArray())
            {
                if (!(target is T t) || !s_Targets.Contains(target))
                    continue;
                try
                {
                    callback(t);
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
        }

        static void CleanupInstantiated()
        {
            foreach (var go in s_Instantiated)
            {
                if (go != null)
                    UnityEngine.Object.Destroy(go);
            }
            s_Instantiated.Clear();
        }

        internal static Hashtable Copy(Hashtable source)
        {
            var copy = new Hashtable();
            foreach (var pair in source)
                copy[pair.Key] = pair.Value;
            return copy;
        }

        /// <summary>Merges changed properties; a null value removes the key, as Photon does.</summary>
        internal static void Merge(Hashtable target, Hashtable changes)
        {
            foreach (var pair in changes)
            {
                if (pair.Value == null)
                    target.Remove(pair.Key);
                else
                    target[pair.Key] = pair.Value;
            }
        }
    }

    // PUN's hidden service object: dispatches what the server sent, after the game's Update.
    internal class PhotonHandler : MonoBehaviour
    {
        void LateUpdate()
        {
            PhotonNetwork.Dispatch();
        }
    }
}
