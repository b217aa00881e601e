// Stand-in for the Photon Unity Networking (PUN) client and, in process, for the Photon server it
// talks to: one local client, the server's rooms and players in memory. Other clients' rooms,
// players, objects and RPCs are put in through PhotonServer, as another client would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public class PhotonPlayer {
	public int ID = -1;
	public string name = "";
	internal int lastViewNumber;
	public Hashtable customProperties = new Hashtable();
	public PhotonPlayer(int id, string name) { ID = id; this.name = name; }
	public bool isMasterClient { get { Room r = PhotonServer.RoomOf(this); return r != null && r.players.FirstOrDefault() == this; } }
	public void SetCustomProperties(Hashtable props) { PhotonServer.Merge(customProperties, props); }
	public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

public class RoomInfo {
	public string name;
	public int maxPlayers;
	public bool open = true, visible = true;
	public virtual int playerCount { get { return count; } }
	internal int count;
	public Hashtable customProperties = new Hashtable();
	public override string ToString() { return "Room: '" + name + "' " + playerCount + "/" + maxPlayers; }
}

public class Room : RoomInfo {
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal string[] propsListedInLobby = new string[0];
	internal int lastActor;
	public override int playerCount { get { return players.Count; } }
	public void SetCustomProperties(Hashtable props) { PhotonServer.Merge(customProperties, props); }
}

public struct PhotonMessageInfo {
	public PhotonPlayer sender;
	public double timestamp;
	public PhotonView photonView;
	public override string ToString() { return "[PhotonMessageInfo: player='" + sender + "' timestamp=" + timestamp + "]"; }
}

public class PhotonStream {
	public readonly bool isWriting;
	public List<object> data = new List<object>();
	public int currentItem;
	public PhotonStream(bool write, object[] incoming) { isWriting = write; if (incoming != null) data.AddRange(incoming); }
	public void SendNext(object o) { data.Add(o); }
	public object ReceiveNext() { return data[currentItem++]; }
}

public static class PhotonHashtableExtensions {
	public static string ToStringFull(this IDictionary table) {
		return "{" + string.Join(", ", table.Keys.Cast<object>().Select(k => "(" + k.GetType().Name + ")" + k + "=(" + (table[k] == null ? "null" : table[k].GetType().Name) + ")" + table[k])) + "}";
	}
}

public static class PhotonNetwork {
	public static bool connected { get; private set; }
	public static Room room { get; private set; }
	public static PhotonPlayer player = new PhotonPlayer(-1, "");
	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static string gameVersion;
	/// <summary>
	/// In this stub this is Unity's game time from Time.time, unlike PUN, whose PhotonNetwork.time
	/// is the Photon server's clock and is the same for every client in the room.
	/// </summary>
	public static double time { get { return Time.time; } }
	public static bool isMasterClient { get { return room != null && player.isMasterClient; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }
	public static PhotonPlayer[] otherPlayers { get { return playerList.Where(p => p != player).ToArray(); } }
	public static int countOfRooms { get { return PhotonServer.rooms.Count; } }
	public static int countOfPlayers { get { return PhotonServer.rooms.Sum(r => r.players.Count(p => p != player)) + (connected ? 1 : 0); } }

	/// <summary>Sends a PUN callback to every script of the scene, as PUN does.</summary>
	internal static void Callback(string name, object arg = null) {
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>())
			go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// In this stub, connecting succeeds or fails at once, and OnConnectedToPhoton and
	/// OnJoinedLobby are sent before the call returns, unlike PUN, which connects asynchronously
	/// and sends these callbacks on later frames.
	/// </summary>
	public static bool ConnectUsingSettings(string version) {
		gameVersion = version;
		if (PhotonServer.offline) { Callback("OnFailedToConnectToPhoton", "ExceptionOnConnect"); return false; }
		connected = true;
		Callback("OnConnectedToPhoton");
		Callback("OnJoinedLobby");
		return true;
	}

	public static void Disconnect() {
		if (!connected) return;
		if (room != null) { PhotonServer.Leave(room, player); room = null; Callback("OnLeftRoom"); }
		connected = false;
		Callback("OnDisconnectedFromPhoton");
	}

	/// <summary>The lobby's list: each room with only the properties it lists in the lobby.</summary>
	public static RoomInfo[] GetRoomList() {
		if (!connected) return new RoomInfo[0];
		return PhotonServer.rooms.Where(r => r.visible).Select(r => {
			RoomInfo info = new RoomInfo { name = r.name, maxPlayers = r.maxPlayers, open = r.open, count = r.playerCount };
			foreach (string key in r.propsListedInLobby) if (r.customProperties.ContainsKey(key)) info.customProperties[key] = r.customProperties[key];
			return info;
		}).ToArray();
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby) {
		Answer(() => {
			if (!connected || room != null || PhotonServer.rooms.Any(r => r.name == roomName)) { Callback("OnPhotonCreateRoomFailed"); return; }
			Room created = PhotonServer.AddRoom(roomName, maxPlayers, customRoomProperties, propsToListInLobby);
			created.visible = isVisible; created.open = isOpen;
			Enter(created);
			Callback("OnCreatedRoom");
			Callback("OnJoinedRoom");
		});
	}

	public static void JoinRoom(string roomName) {
		Answer(() => {
			Room r = PhotonServer.rooms.FirstOrDefault(x => x.name == roomName);
			if (!connected || room != null || r == null || !r.open || r.players.Count >= r.maxPlayers) { Callback("OnPhotonJoinRoomFailed"); return; }
			Enter(r);
			Callback("OnJoinedRoom");
		});
	}

	/// <summary>The server's answer to a request, dispatched by the handler object on a later frame, as PUN's is.</summary>
	static void Answer(Action answer) {
		PhotonServer.incoming.Enqueue(answer);
		if (!UnityEngine.Object.FindObjectOfType(typeof(PhotonHandler))) new GameObject("PhotonMono").AddComponent<PhotonHandler>();
	}
	class PhotonHandler : UnityEngine.MonoBehaviour {
		void Update() { while (PhotonServer.incoming.Count > 0) PhotonServer.incoming.Dequeue()(); }
	}

	static void Enter(Room r) {
		player.ID = ++r.lastActor;
		player.customProperties = new Hashtable();
		r.players.Add(player);
		room = r;
	}

	public static bool LeaveRoom() {
		if (room == null) return false;
		PhotonServer.Leave(room, player);
		room = null;
		Callback("OnLeftRoom");
		return true;
	}

	/// <summary>
	/// The group argument is ignored here, unlike PUN, which sends the instantiation in that
	/// interest group.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) {
		return PhotonServer.InstantiateFor(player, prefabName, position, rotation);
	}

	/// <summary>Runs an [RPC] method of that name on the view's object, with the sender's info where it takes one.</summary>
	internal static void Invoke(PhotonView view, PhotonPlayer sender, string methodName, object[] args) {
		foreach (Component c in view.GetComponents(typeof(UnityEngine.MonoBehaviour))) {
			for (Type t = c.GetType(); t != null; t = t.BaseType) {
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == methodName && x.GetCustomAttributes(typeof(RPC), true).Length > 0);
				if (m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] callArgs = args;
				if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
					callArgs = args.Concat(new object[] { new PhotonMessageInfo { sender = sender, timestamp = time, photonView = view } }).ToArray();
				try { m.Invoke(c, callArgs); } catch (TargetInvocationException e) {
					Engine.Errors.Add(e.InnerException);
					Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in RPC " + methodName + "\n" + e.InnerException.StackTrace);
				}
				return;
			}
		}
		Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [RPC](C#) or @RPC(JS) property!");
	}
}

/// <summary>The server's side: what other clients do, for the host and tests.</summary>
public static class PhotonServer {
	internal static readonly List<Room> rooms = new List<Room>();
	internal static readonly Queue<Action> incoming = new Queue<Action>();
	/// <summary>The RPCs this client sent to other clients: view ID, method, arguments.</summary>
	public static readonly List<KeyValuePair<string, object[]>> sentToOthers = new List<KeyValuePair<string, object[]>>();
	/// <summary>The server cannot be reached (connecting fails).</summary>
	public static bool offline;
	static int otherPlayerNames;

	public static void Reset() {
		if (PhotonNetwork.room != null) PhotonNetwork.room.players.Remove(PhotonNetwork.player);
		rooms.Clear(); incoming.Clear(); sentToOthers.Clear(); offline = false;
		typeof(PhotonNetwork).GetProperty("connected").SetValue(null, false);
		typeof(PhotonNetwork).GetProperty("room").SetValue(null, null);
		PhotonNetwork.player = new PhotonPlayer(-1, "");
	}

	public static Room AddRoom(string name, int maxPlayers, Hashtable props, string[] propsListedInLobby) {
		Room r = new Room { name = name, maxPlayers = maxPlayers, propsListedInLobby = propsListedInLobby ?? new string[0] };
		if (props != null) Merge(r.customProperties, props);
		rooms.Add(r);
		return r;
	}

	/// <summary>Another client joins the room with these player properties.</summary>
	public static PhotonPlayer AddPlayer(Room room, string name, Hashtable props) {
		PhotonPlayer p = new PhotonPlayer(++room.lastActor, name ?? "Player" + (++otherPlayerNames));
		if (props != null) Merge(p.customProperties, props);
		room.players.Add(p);
		if (room == PhotonNetwork.room) PhotonNetwork.Callback("OnPhotonPlayerConnected", p);
		return p;
	}

	public static Room RoomOf(PhotonPlayer p) { return rooms.FirstOrDefault(r => r.players.Contains(p)); }

	internal static void Leave(Room room, PhotonPlayer p) {
		room.players.Remove(p);
		foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>().Where(v => v.owner == p && v.instantiated).ToList())
			UnityEngine.Object.Destroy(v.gameObject);
		if (room.players.Count == 0) rooms.Remove(room);
	}

	/// <summary>Makes the prefab (from Resources) with a view that player owns; its Awake runs once the view is set.</summary>
	public static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation) {
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) { Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Please verify you have this gameobject in a Resources folder."); return null; }
		GameObject go = Engine.InstantiateAsleep(prefab, position, rotation);
		PhotonView view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
		view.owner = owner;
		view.instantiated = true;
		view.viewID = owner.ID * 1000 + (++owner.lastViewNumber);
		Engine.Wake(go);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo { sender = owner, timestamp = PhotonNetwork.time, photonView = view }, SendMessageOptions.DontRequireReceiver);
		return go;
	}

	/// <summary>Another client calls an RPC on this client.</summary>
	public static void RPC(PhotonPlayer sender, PhotonView view, string methodName, params object[] args) { PhotonNetwork.Invoke(view, sender, methodName, args); }

	/// <summary>Another client's update of a view it owns, read by the view's OnPhotonSerializeView.</summary>
	public static void Serialize(PhotonPlayer sender, PhotonView view, params object[] data) {
		PhotonStream stream = new PhotonStream(false, data);
		PhotonMessageInfo info = new PhotonMessageInfo { sender = sender, timestamp = PhotonNetwork.time, photonView = view };
		foreach (Component c in view.GetComponents(typeof(UnityEngine.MonoBehaviour))) {
			MethodInfo m = c.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// Here OnPhotonSerializeView runs on every script of the object, unlike PUN, which
			// reads the update only into the components the view observes.
			if (m != null) m.Invoke(c, new object[] { stream, info });
		}
	}

	internal static void Merge(Hashtable target, Hashtable props) {
		if (ReferenceEquals(target, props)) return;
		foreach (DictionaryEntry e in props) { if (e.Value == null) target.Remove(e.Key); else target[e.Key] = e.Value; }
	}
}
