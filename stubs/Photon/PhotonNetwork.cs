// Stand-in for Photon PUN classic (v1): one process, one local player, PUN offline-mode semantics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public enum PhotonTargets { All, Others, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause { }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public interface IPunObservable { void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info); }

public class PhotonPlayer
{
	public readonly int ID;
	public readonly bool IsLocal;
	public PhotonPlayer(bool isLocal, int actorID) { IsLocal = isLocal; ID = actorID; }
	public bool IsMasterClient { get { return PhotonNetwork.inRoom && PhotonNetwork.masterClient == this; } }
	public static PhotonPlayer Find(int id) { return PhotonNetwork.playerList.FirstOrDefault(p => p.ID == id); }
}

/// <summary>
/// This struct is empty, unlike PUN's, which carries the sender, the view and a timestamp. An RPC
/// that reads its info learns nothing from it.
/// </summary>
public struct PhotonMessageInfo { }

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int pos;
	public PhotonStream(bool write, object[] incomingData) { this.write = write; data = incomingData == null ? new List<object>() : new List<object>(incomingData); }
	public bool isWriting { get { return write; } }
	public void SendNext(object obj) { if (write) data.Add(obj); else Debug.LogError("Error: you cannot write/send to a reading stream!"); }
	public object ReceiveNext() { if (write) { Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; } return data[pos++]; }
}

public class AuthenticationValues
{
	/// <summary>
	/// The user ID is dropped, whereas PUN's AuthenticationValues keeps it as UserId.
	/// </summary>
	public AuthenticationValues(string userId) { }
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	public byte MaxPlayers;
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;
	static bool _offline;
	static bool _inRoom;
	static readonly PhotonPlayer _local = new PhotonPlayer(true, 1);
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static readonly HashSet<GameObject> instantiated = new HashSet<GameObject>();
	static int lastViewSubId, lastSceneViewSubId, instantiationId;

	public static bool isMessageQueueRunning = true;
	public static int sendRateOnSerialize = 10;
	public static AuthenticationValues AuthValues;

	public static bool connected { get { return _offline; } }
	public static bool inRoom { get { return _inRoom; } }
	public static PhotonPlayer player { get { return _local; } }
	public static PhotonPlayer masterClient { get { return _offline ? _local : null; } }
	public static bool isMasterClient { get { return _offline; } }
	public static PhotonPlayer[] playerList { get { return _inRoom ? new[] { _local } : new PhotonPlayer[0]; } }

	/// <summary>
	/// Nothing goes over the network. The game version and the project settings are unused, offline
	/// mode is switched on, and OnConnectedToMaster is sent before the call returns. PUN sends that
	/// callback only after the server answers.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (!_offline) { _offline = true; SendMonoMessage("OnConnectedToMaster"); }
		return true;
	}

	public static bool JoinLobby()
	{
		if (!connected || _inRoom) return false;
		SendMonoMessage("OnJoinedLobby");
		return true;
	}

	public static bool JoinRandomRoom() { return EnterRoom(); }
	/// <summary>
	/// The room name, options such as MaxPlayers, and the lobby are all ignored, so every room
	/// behaves alike.
	/// </summary>
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return EnterRoom(); }

	// As PUN's offline room: every join or create enters at once and sends OnJoinedRoom.
	static bool EnterRoom()
	{
		if (!connected) { Debug.LogError("JoinRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster."); return false; }
		if (_inRoom) { Debug.LogError("Join/CreateRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
		_inRoom = true;
		SendMonoMessage("OnJoinedRoom");
		return true;
	}

	public static void Disconnect()
	{
		if (!_offline) return;
		if (_inRoom)
		{
			_inRoom = false;
			foreach (var go in instantiated.ToList()) if (go != null) Destroy(go);
			instantiated.Clear();
			views.Clear();
			lastViewSubId = lastSceneViewSubId = 0;
		}
		_offline = false;
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	/// <summary>
	/// The group argument is ignored. In PUN it sets the interest group of the new views.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (!connected || !_inRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + (connected ? "ConnectedToMaster" : "PeerCreated")); return null; }
		return DoInstantiate(prefabName, position, rotation, _local.ID);
	}
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!connected || !_inRoom) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room."); return null; }
		// The data array is dropped, so scene objects made here get no instantiation data as they
		// would in PUN.
		return DoInstantiate(prefabName, position, rotation, 0);
	}

	static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
	{
		var prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null) { Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Please verify you have this gameobject in a Resources folder."); return null; }
		var prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
		if (prefabViews.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName); return null; }
		int instId = ++instantiationId;
		var ids = new int[prefabViews.Length];
		for (int i = 0; i < ids.Length; i++) ids[i] = ownerId == 0 ? ++lastSceneViewSubId : ownerId * MAX_VIEW_IDS + ++lastViewSubId;
		for (int i = 0; i < prefabViews.Length; i++) prefabViews[i].SetInstantiation(ids[i], ownerId, instId);
		GameObject go;
		try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
		finally { foreach (var v in prefabViews) v.SetInstantiation(0, 0, 0); }
		var copies = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < copies.Length && i < ids.Length; i++) { copies[i].SetInstantiation(ids[i], ownerId, instId); RegisterView(copies[i]); }
		// No OnPhotonInstantiate message is sent to the new object, which PUN does right after
		// instantiating it.
		instantiated.Add(go);
		return go;
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		var view = targetGo.GetComponent<PhotonView>();
		if (view == null || view.instantiationId == 0) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
		if (!view.isMine && !isMasterClient) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view); return; }
		foreach (var v in targetGo.GetComponentsInChildren<PhotonView>(true)) views.Remove(v.viewID);
		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	internal static void RegisterView(PhotonView view)
	{
		if (view.viewID == 0) return;
		PhotonView old;
		if (views.TryGetValue(view.viewID, out old) && old != view && old != null) Debug.LogError("PhotonView ID duplicate found: " + view.viewID + ". New: " + view + " old: " + old + ". Maybe one wasn't destroyed on scene load?!");
		views[view.viewID] = view;
	}
	internal static void UnregisterView(PhotonView view) { PhotonView v; if (views.TryGetValue(view.viewID, out v) && v == view) views.Remove(view.viewID); }
	internal static PhotonView GetView(int id) { PhotonView v; return views.TryGetValue(id, out v) && v != null ? v : null; }

	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (!connected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return; }
		if (!_inRoom) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all."); return; }
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		ExecuteRpc(view, methodName, parameters ?? new object[0]);
	}

	static void ExecuteRpc(PhotonView view, string methodName, object[] args)
	{
		int found = 0, invoked = 0;
		foreach (var mb in view.GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			foreach (var m in mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
				found++;
				var ps = m.GetParameters();
				object[] call = null;
				if (ps.Length == args.Length && TypesMatch(ps, args)) call = args;
				else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && TypesMatch(ps, args)) call = args.Concat(new object[] { new PhotonMessageInfo() }).ToArray();
				else if (ps.Length == 1 && ps[0].ParameterType.IsArray) call = new object[] { args };
				if (call == null) continue;
				invoked++;
				try { m.Invoke(mb, call); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}
		if (found == 0) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + ArgTypes(args));
		else if (invoked == 0) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + ArgTypes(args));
	}

	static bool TypesMatch(ParameterInfo[] ps, object[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == null) continue;
			Type p = ps[i].ParameterType, a = args[i].GetType();
			if (!p.IsAssignableFrom(a) && !(p.IsEnum && Enum.GetUnderlyingType(p).IsAssignableFrom(a))) return false;
		}
		return true;
	}

	static string ArgTypes(object[] args) { return string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)); }

	static void SendMonoMessage(string methodName, params object[] args)
	{
		foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (mb != null) Invoke(mb, methodName, args);
	}

	static void Invoke(MonoBehaviour mb, string methodName, object[] args)
	{
		for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName) continue;
				var ps = m.GetParameters();
				bool fits = ps.Length == 0 || (ps.Length == args.Length && TypesMatch(ps, args));
				if (!fits) continue;
				try { m.Invoke(mb, ps.Length == 0 ? null : args); }
				catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
				return;
			}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	[SerializeField] int viewIdField;
	[SerializeField] int ownerIdField;
	[SerializeField] int instantiationIdField;

	public int viewID
	{
		get { return viewIdField; }
		set { if (viewIdField != 0) PhotonNetwork.UnregisterView(this); viewIdField = value; if (value != 0) PhotonNetwork.RegisterView(this); }
	}
	public int CreatorActorNr { get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS; } }
	public int instantiationId { get { return instantiationIdField; } }
	public bool isSceneView { get { return CreatorActorNr == 0; } }
	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerIdField); } }
	public bool isOwnerActive { get { return ownerIdField != 0 && owner != null; } }
	public bool isMine { get { return ownerIdField == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); } }

	internal void SetInstantiation(int id, int owner, int instId) { viewIdField = id; ownerIdField = owner; instantiationIdField = instId; }

	void Awake() { if (viewIdField != 0) PhotonNetwork.RegisterView(this); }
	void OnDestroy() { PhotonNetwork.UnregisterView(this); }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC(this, methodName, target, parameters); }

	public static PhotonView Find(int viewID) { return PhotonNetwork.GetView(viewID); }

	public override string ToString() { return "View " + viewIdField + " on " + (gameObject != null ? gameObject.name : "GO==null") + (isSceneView ? " (scene)" : ""); }
}
