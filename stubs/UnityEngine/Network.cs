// Stand-in for the Unity engine: Unity's old peer-to-peer networking. With no peer connected, RPCs reach
// this copy only (as RPCMode asks) and Network.Instantiate makes a local object that this copy owns.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18, AlreadyConnectedToServer = 16, CreateSocketOrThreadFailure = -2, ConnectionBanned = 22 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2 }

	[Serializable]
	public struct NetworkPlayer
	{
		internal int index;
		internal string address;
		internal int portNumber;
		public string ipAddress { get { return address ?? "0.0.0.0"; } }
		public int port { get { return portNumber; } }
		public string guid { get { return index.ToString(); } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && this == (NetworkPlayer)o; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		public bool isMine { get { return true; } }
		public override string ToString() { return "ViewID " + id; }
	}

	public struct NetworkMessageInfo
	{
		public double timestamp { get; internal set; }
		public NetworkPlayer sender { get; internal set; }
	}

	public sealed class NetworkView : Behaviour
	{
		public Component observed;
		public NetworkViewID viewID;
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }
		public int group;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.Others || mode == RPCMode.OthersBuffered) return;
			Network.Invoke(gameObject, name, args);
		}
		public void RPC(string name, NetworkPlayer target, params object[] args) { }
	}

	public static class Network
	{
		public static string incomingPassword = "";
		public static bool isMessageQueueRunning = true;
		public static bool isServer { get; internal set; }
		public static bool isClient { get; internal set; }
		public static NetworkPeerType peerType { get { return isServer ? NetworkPeerType.Server : isClient ? NetworkPeerType.Client : NetworkPeerType.Disconnected; } }
		public static NetworkPlayer player { get { return new NetworkPlayer { index = 0, address = "127.0.0.1" }; } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static double time { get { return Time.unscaledTime; } }
		internal static int levelPrefix;

		internal static void Reset()
		{
			incomingPassword = "";
			isMessageQueueRunning = true;
			isServer = isClient = false;
			levelPrefix = 0;
		}

		internal static void Invoke(GameObject go, string name, object[] args)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || !m.IsDefined(typeof(RPC), true)) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] call = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						call[i] = i < args.Length ? args[i] : (ps[i].ParameterType == typeof(NetworkMessageInfo) ? (object)new NetworkMessageInfo { sender = player, timestamp = time } : null);
					try { m.Invoke(c, call); } catch (TargetInvocationException e) { Host.Fail(e.InnerException); }
					return;
				}
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + go.name + "'");
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
		public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return NetworkConnectionError.ConnectionFailed; }
		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout) { isServer = isClient = false; }
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static void RemoveRPCs(NetworkPlayer player) { }
		public static void DestroyPlayerObjects(NetworkPlayer player) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }
		public static bool HavePublicAddress() { return false; }
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			return Object.Instantiate(prefab, position, rotation);
		}
	}
}
