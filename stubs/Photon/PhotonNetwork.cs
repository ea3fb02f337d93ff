// Stand-in for Photon PUN (the game's networking): one room whose every machine lives in this process, views, RPCs by name and raised events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon.Pun
{
    // Inside the namespace, so that Player here is Photon's and not the game's global Player.
    using Photon.Realtime;

    /// <summary>
    /// This stub's RPC ignores the target and runs the method once, on the calling machine. PUN
    /// sends it to the chosen clients and keeps buffered calls for players who join later.
    /// </summary>
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    public static class PhotonNetwork
    {
        private static readonly List<(object Target, int Machine)> Callbacks = new List<(object, int)>();
        private static readonly Queue<(byte Code, object Content, int Sender, RaiseEventOptions Options)> Inbox = new Queue<(byte, object, int, RaiseEventOptions)>();
        private static readonly Dictionary<int, int> LastViewId = new Dictionary<int, int>();
        private static int _nextActor = 1;
        internal static int instantiatingOwner;

        static PhotonNetwork()
        {
            Engine.FrameStarting += DispatchEvents;
            Engine.Resetting += Reset;
        }

        public static Room CurrentRoom { get; private set; }
        /// <summary>
        /// Null outside a room in this stub, whereas PUN's LocalPlayer is a player object even when
        /// not in a room.
        /// </summary>
        public static Player LocalPlayer => CurrentRoom?.GetPlayer(Engine.Machine);
        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);
        public static bool InRoom => LocalPlayer != null;
        public static bool IsMasterClient => InRoom && LocalPlayer.ActorNumber == CurrentRoom.MasterClientId;
        public static Player[] PlayerList => CurrentRoom?.Players.Values.OrderBy(p => p.ActorNumber).ToArray() ?? new Player[0];
        public static IPunPrefabPool PrefabPool { get; set; }

        /// <summary>Stand-in only: a new player (a machine of this process) joins the room, which is made on the first join; the first player is its master.</summary>
        public static Player JoinRoom(string nickName, string userId = null)
        {
            CurrentRoom ??= new Room();
            var player = new Player(_nextActor++, nickName, userId ?? Guid.NewGuid().ToString("N"));
            CurrentRoom.Players[player.ActorNumber] = player;
            if (CurrentRoom.MasterClientId == 0) CurrentRoom.MasterClientId = player.ActorNumber;
            return player;
        }

        /// <summary>Stand-in only: the local machine's player leaves; the lowest remaining actor becomes master.</summary>
        public static void LeaveRoom()
        {
            if (!InRoom) return;
            CurrentRoom.Players.Remove(LocalPlayer.ActorNumber);
            if (CurrentRoom.Players.Count == 0) { CurrentRoom = null; return; }
            if (!CurrentRoom.Players.ContainsKey(CurrentRoom.MasterClientId)) CurrentRoom.MasterClientId = CurrentRoom.Players.Keys.Min();
        }

        /// <summary>A new session: no room, no callbacks, no pending events, fresh view ids.</summary>
        private static void Reset()
        {
            CurrentRoom = null;
            Callbacks.Clear();
            Inbox.Clear();
            LastViewId.Clear();
            _nextActor = 1;
        }

        /// <summary>
        /// Outside a room this stub still spawns the object, as a room object owned by 0, where PUN
        /// logs an error and returns null. InstantiateRoomObject also works for any client here,
        /// while PUN allows it only on the master client.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
            => Spawn(prefabName, position, rotation, LocalPlayer?.ActorNumber ?? 0);

        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
            => Spawn(prefabName, position, rotation, 0);

        private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner)
        {
            // There is no fallback here. PUN creates a default pool that loads prefabs from
            // Resources, while this stub throws when no pool is set.
            if (PrefabPool == null) throw new InvalidOperationException("No prefab pool to instantiate " + prefabName);
            int previous = instantiatingOwner;
            instantiatingOwner = owner;
            try
            {
                GameObject go = PrefabPool.Instantiate(prefabName, position, rotation);
                if (go == null) return null;
                go.transform.position = position;
                go.transform.rotation = rotation;
                return go;
            }
            finally { instantiatingOwner = previous; }
        }

        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null) return;
            if (PrefabPool != null) PrefabPool.Destroy(targetGo);
            else UnityEngine.Object.Destroy(targetGo);
        }

        public static PhotonView GetPhotonView(int viewID) => PhotonView.Find(viewID);

        internal static int AllocateViewID(int owner)
        {
            LastViewId.TryGetValue(owner, out int last);
            LastViewId[owner] = ++last;
            return owner * 1000 + last;
        }

        public static void AddCallbackTarget(object target)
        {
            if (!Callbacks.Any(c => c.Target == target)) Callbacks.Add((target, Engine.Machine));
        }

        public static void RemoveCallbackTarget(object target) => Callbacks.RemoveAll(c => c.Target == target);

        /// <summary>Sends an event from the local machine; the receivers' IOnEventCallback targets get it at the start of the next frame.</summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom) return false;
            Inbox.Enqueue((eventCode, eventContent, LocalPlayer.ActorNumber, raiseEventOptions ?? RaiseEventOptions.Default));
            return true;
        }

        private static void DispatchEvents()
        {
            int count = Inbox.Count;
            while (count-- > 0)
            {
                var (code, content, sender, options) = Inbox.Dequeue();
                foreach (var (target, machine) in Callbacks.ToArray())
                {
                    if (!(target is IOnEventCallback callback) || CurrentRoom?.GetPlayer(machine) == null) continue;
                    bool receives = options.TargetActors != null ? options.TargetActors.Contains(machine)
                        : options.Receivers == ReceiverGroup.All ? true
                        : options.Receivers == ReceiverGroup.MasterClient ? machine == CurrentRoom.MasterClientId
                        : machine != sender;
                    if (receives) Engine.RunAs(machine, () => callback.OnEvent(new EventData { Code = code, CustomData = content, Sender = sender }));
                }
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView _view;
        public PhotonView photonView => _view != null ? _view : _view = GetComponent<PhotonView>();
    }

    public class PhotonView : MonoBehaviour
    {
        private int _ownerActorNr;

        public int ViewID { get; set; }
        /// <summary>The player who made the view; null for a room object, which the master client controls.</summary>
        public Player Owner => _ownerActorNr == 0 ? null : PhotonNetwork.CurrentRoom?.GetPlayer(_ownerActorNr);
        public Player Controller => _ownerActorNr == 0 ? PhotonNetwork.MasterClient : Owner;
        public bool IsMine => Controller != null && Controller == PhotonNetwork.LocalPlayer;
        public bool IsRoomView => _ownerActorNr == 0;

        private void Awake()
        {
            _ownerActorNr = PhotonNetwork.instantiatingOwner;
            ViewID = PhotonNetwork.AllocateViewID(_ownerActorNr);
        }

        /// <summary>Stand-in only: hands the view to another player (0: the room).</summary>
        public void TransferOwnership(int actorNumber) => _ownerActorNr = actorNumber;

        public static PhotonView Find(int viewID) => UnityEngine.Object.FindObjectsByType<PhotonView>(FindObjectsInactive.Include, FindObjectsSortMode.None).FirstOrDefault(v => v.ViewID == viewID);

        /// <summary>Calls the [PunRPC] method of that name on the view's components. Every machine shares these objects, so it runs once, here.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters) => Invoke(methodName, parameters);

        /// <summary>Runs the RPC as the target player's machine.</summary>
        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
            => Engine.RunAs(targetPlayer?.ActorNumber ?? Engine.Machine, () => Invoke(methodName, parameters));

        private void Invoke(string methodName, object[] parameters)
        {
            parameters ??= new object[0];
            foreach (MonoBehaviour component in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = component.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true) && m.GetParameters().Length == parameters.Length);
                if (method == null) continue;
                try { method.Invoke(component, parameters); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                return;
            }
            // A missing RPC method throws in this stub; PUN logs an error instead.
            throw new MissingMethodException("PhotonView " + ViewID + " (" + name + ") has no RPC method " + methodName + " with " + parameters.Length + " parameters");
        }
    }
}

namespace Photon.Realtime
{
    using Photon.Pun;

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public class Player
    {
        internal Player(int actorNumber, string nickName, string userId)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            UserId = userId;
        }

        public int ActorNumber { get; }
        public string NickName { get; set; }
        public string UserId { get; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsMasterClient => PhotonNetwork.CurrentRoom?.MasterClientId == ActorNumber;
        public bool IsLocal => PhotonNetwork.LocalPlayer == this;
        public override string ToString() => "#" + ActorNumber + " '" + NickName + "'";
    }

    public class Room
    {
        public string Name { get; set; } = "Room";
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int PlayerCount => Players.Count;
        public int MasterClientId { get; internal set; }

        public Player GetPlayer(int id, bool findMaster = false)
        {
            if (findMaster && id <= 0) id = MasterClientId;
            return Players.TryGetValue(id, out Player p) ? p : null;
        }
    }

    public enum ReceiverGroup { Others, All, MasterClient }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();
        public ReceiverGroup Receivers;
        public int[] TargetActors;
    }
}

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Missing keys throw here, as this class inherits Dictionary's indexer; Photon's Hashtable
    /// returns null for them.
    /// </summary>
    public class Hashtable : Dictionary<object, object> { }

    public class EventData
    {
        public byte Code;
        public object CustomData { get; set; }
        public int Sender { get; set; }
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public static readonly SendOptions SendUnreliable = new SendOptions();
        public bool Reliability;
    }
}
