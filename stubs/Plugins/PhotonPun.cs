// Stand-in replacement for the Photon PUN 2 and Photon Realtime libraries: an in-process network of one player (connect, room of one, local instantiate), callbacks delivered on a later frame.
// No game server exists here: ConnectUsingSettings reaches the "master" on the next frame, JoinOrCreateRoom joins a room
// holding only the local player (an empty room name fails with OnJoinRoomFailed), Disconnect is idempotent and never raises OnLeftRoom.
using System;
using System.Linq;
using UnityEngine;
using Photon.Realtime;

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName { get; set; } = "";
    }

    public class RoomOptions
    {
        public int MaxPlayers { get; set; }
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public enum DisconnectCause { None, DisconnectByClientLogic }

    public class AppSettings
    {
        /// <summary>
        /// Taken from the PHOTON_APPID_CHAT environment variable, or else the fixed "local-chat",
        /// whereas PUN reads it from the PhotonServerSettings asset.
        /// </summary>
        public string AppIdChat = Environment.GetEnvironmentVariable("PHOTON_APPID_CHAT") is string id && id.Length > 0 ? id : "local-chat";
        public string AppVersion = "1.0";
    }
}

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public class PhotonView : MonoBehaviour
    {
        public bool IsMine { get; internal set; }
        public Player Owner { get; internal set; }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
    }

    public static class PhotonNetwork
    {
        enum State { Disconnected, Connecting, Master, Joining, InRoom }
        const short InvalidOperation = -2;
        static State state;
        static int epoch;

        public static bool AutomaticallySyncScene { get; set; }
        public static string GameVersion { get; set; }
        public static readonly Player LocalPlayer = new Player();
        public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
        public static bool IsConnected => state >= State.Master;
        public static bool IsConnectedAndReady => state == State.Master || state == State.InRoom;

        public static bool ConnectUsingSettings()
        {
            if (state != State.Disconnected) return false;
            state = State.Connecting;
            Next(++epoch, () => state = State.Master, cb => cb.OnConnectedToMaster());
            return true;
        }

        /// <summary>
        /// roomOptions, typedLobby and expectedUsers are ignored here, so MaxPlayers and the lobby
        /// have no effect, unlike PUN, which passes them to the server.
        /// </summary>
        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
        {
            if (state != State.Master) return false;
            state = State.Joining;
            if (string.IsNullOrEmpty(roomName))
                Next(epoch, () => state = State.Master, cb => cb.OnJoinRoomFailed(InvalidOperation, "A room name is required."));
            else
                Next(epoch, () => state = State.InRoom, cb => cb.OnJoinedRoom());
            return true;
        }

        public static void Disconnect()
        {
            if (state == State.Disconnected) return;
            state = State.Disconnected;
            epoch++;
            Next(-1, null, cb => cb.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            if (state != State.InRoom)
            {
                Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") needs a joined room.");
                return null;
            }
            var prefab = Resources.Load(prefabName) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources.");
                return null;
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            PhotonView view = go.GetComponent<PhotonView>();
            // A prefab without a PhotonView gets one added here, whereas PUN refuses to
            // instantiate such a prefab and logs an error.
            if (view == null) view = go.AddComponent<PhotonView>();
            view.IsMine = true;
            view.Owner = LocalPlayer;
            return go;
        }

        // On the next frame: unless a Disconnect came in between (ep -1 = always), change state, then call every enabled callbacks object.
        static void Next(int ep, Action change, Action<MonoBehaviourPunCallbacks> call) => Headless.Later(() =>
        {
            if (ep >= 0 && ep != epoch) return;
            change?.Invoke();
            foreach (MonoBehaviourPunCallbacks cb in Headless.Live<MonoBehaviourPunCallbacks>().ToList())
            {
                if (cb == null || !cb.isActiveAndEnabled) continue;
                try { call(cb); }
                catch (Exception e) { Debug.LogException(e); }
            }
        });
    }
}
