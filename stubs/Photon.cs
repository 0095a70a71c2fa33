// Stand-in for Photon PUN: the game server is not rebuilt. One in-process client: connecting, rooms,
// RPCs and the serialisation stream; its callbacks go as messages to the active MonoBehaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public enum PhotonTargets { All, AllBuffered }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
	public int ID;
	public Hashtable customProperties = new Hashtable();
	public PhotonPlayer(int id) { ID = id; }
}

public struct PhotonMessageInfo { }

public class PhotonStream
{
	readonly Queue<object> data = new Queue<object>();
	public bool isWriting;
	public void SendNext(object value) { data.Enqueue(value); }
	public object ReceiveNext() { return data.Dequeue(); }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	public PhotonPlayer owner = PhotonNetwork.player;
	public bool isMine { get { return owner == PhotonNetwork.player; } }

	/// <summary>Every player runs the same objects here, so the [PunRPC] method runs once on this view's components.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		foreach (UnityEngine.MonoBehaviour m in GetComponents())
		{
			MethodInfo method = m.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.IsDefined(typeof(PunRPC)))
				method.Invoke(m, parameters);
		}
	}

	UnityEngine.MonoBehaviour[] GetComponents() { return gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToArray(); }

	/// <summary>Stand-in only: one serialisation tick from the writer view's components into the reader's.</summary>
	public static void Serialize(PhotonView writer, PhotonView reader)
	{
		var stream = new PhotonStream { isWriting = true };
		foreach (UnityEngine.MonoBehaviour m in writer.GetComponents())
			Engine.Send(m, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
		stream.isWriting = false;
		foreach (UnityEngine.MonoBehaviour m in reader.GetComponents())
			Engine.Send(m, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
	}
}

public static class PhotonNetwork
{
	/// <summary>Stand-in settings: whether the server can be reached, and how many rooms are open to join.</summary>
	public static bool ServerReachable = true;
	public static int OpenRooms;
	public static bool connected, inRoom;
	public static PhotonPlayer player = new PhotonPlayer(1);

	public static void ConnectUsingSettings(string gameVersion)
	{
		connected = ServerReachable;
		Engine.Broadcast(connected ? "OnConnectedToMaster" : "OnFailedToConnectToPhoton");
	}

	public static void Disconnect() { connected = inRoom = false; }

	public static void JoinRandomRoom()
	{
		if (OpenRooms == 0) { Engine.Broadcast("OnPhotonRandomJoinFailed"); return; }
		OpenRooms--;
		inRoom = true;
		Engine.Broadcast("OnJoinedRoom");
	}

	public static void CreateRoom(string roomName)
	{
		inRoom = true;
		Engine.Broadcast("OnJoinedRoom");
	}
}
