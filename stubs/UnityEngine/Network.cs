// Stand-in for the Unity engine: Unity's old peer-to-peer networking, between copies of the game on this machine.
// A server listens with TCP on 127.0.0.1 and clients connect there (every address names this machine); each
// message is a length-prefixed frame. Sockets are read and messages handled on the main thread at the start of
// each frame, while isMessageQueueRunning. The server relays its clients' RPCs and keeps buffered RPCs and
// instantiations for players that connect later. Scene views are matched on the peer by level prefix and the
// object's path, instantiated ones by their allocated view id. With no peer, RPCs reach this copy only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// NetworkView.RPC and Network.Instantiate go through Send and Instantiate, which act on this
	/// copy first and then frame the call for the peers. Pump must be called once a frame. It
	/// accepts clients, splits each socket's bytes into frames and passes them to Handle. Handle
	/// answers the handshake, relays on the server, and invokes or instantiates here. Callbacks
	/// that this copy queues in pending run at the next Pump.
	/// </summary>
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18, AlreadyConnectedToServer = 16, CreateSocketOrThreadFailure = -2, ConnectionBanned = 22 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }

	[Serializable]
	public struct NetworkPlayer
	{
		internal int index;
		internal int portNumber;
		public string ipAddress { get { return "127.0.0.1"; } }
		public int port { get { return portNumber; } }
		/// <summary>
		/// The player index as text, not a globally unique identifier as in Unity.
		/// </summary>
		public string guid { get { return index.ToString(); } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && this == (NetworkPlayer)o; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;            // 0 for a scene view, which the server owns
		internal int ownerIndex;
		public bool isMine { get { return ownerIndex == Network.player.index; } }
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.ownerIndex == b.ownerIndex; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
		public override bool Equals(object o) { return o is NetworkViewID && this == (NetworkViewID)o; }
		public override int GetHashCode() { return id * 31 + ownerIndex; }
		public override string ToString() { return id == 0 ? "SceneID" : "AllocatedID: " + ownerIndex + "." + id; }
	}

	public struct NetworkMessageInfo
	{
		public double timestamp { get; internal set; }
		public NetworkPlayer sender { get; internal set; }
		public NetworkView networkView { get; internal set; }
	}

	public sealed class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public bool isMine { get { return viewID.isMine; } }
		public int group;

		public void RPC(string name, RPCMode mode, params object[] args) { Network.Send(this, name, (int)mode, -1, args); }
		public void RPC(string name, NetworkPlayer target, params object[] args) { Network.Send(this, name, -1, target.index, args); }

		internal string Key()
		{
			if (viewID.id != 0) return "#" + viewID.ownerIndex + "." + viewID.id;
			string path = transform.name;
			for (Transform t = transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return Network.levelPrefix + ":" + path;
		}
	}

	public static class Network
	{
		public static string incomingPassword = "";
		public static bool isMessageQueueRunning = true;
		public static bool isServer { get; internal set; }
		public static bool isClient { get; internal set; }
		public static NetworkPeerType peerType { get { return isServer ? NetworkPeerType.Server : isClient ? NetworkPeerType.Client : server != null ? NetworkPeerType.Connecting : NetworkPeerType.Disconnected; } }
		public static NetworkPlayer player { get { return new NetworkPlayer { index = playerIndex, portNumber = localPort }; } }
		public static NetworkPlayer[] connections
		{
			get
			{
				List<NetworkPlayer> list = new List<NetworkPlayer>();
				foreach (Peer p in peers) if (p.welcomed) list.Add(p.player);
				return list.ToArray();
			}
		}
		/// <summary>
		/// Local unscaled time since startup, not synchronized with the server as Unity's network
		/// time is. NetworkMessageInfo.timestamp takes this value when the RPC is invoked, not when
		/// it was sent.
		/// </summary>
		public static double time { get { return Time.unscaledTime; } }
		internal static int levelPrefix;

		enum Kind : byte { Hello, Welcome, Refuse, Bye, Rpc, Instantiate, DestroyObjects }

		class Peer
		{
			public TcpClient socket;
			public NetworkPlayer player;
			public bool welcomed, closed, ended;    // closed by this copy; ended by the other side
			public List<byte> inbox = new List<byte>();
		}

		class Buffered
		{
			public int sender;
			public Kind kind;
			public byte[] frame;
		}

		static TcpListener listener;
		static Peer server;                                     // a client's connection to its server
		static List<Peer> peers = new List<Peer>();            // a server's clients, or a client's server
		static List<KeyValuePair<Peer, byte[]>> incoming = new List<KeyValuePair<Peer, byte[]>>();
		static List<Action> pending = new List<Action>();      // this copy's own callbacks for the next frame
		static List<Buffered> buffer = new List<Buffered>();
		static HashSet<int> silentGroups = new HashSet<int>();
		static int playerIndex, localPort, maxConnections, lastPlayer, lastViewID;

		internal static void Reset()
		{
			foreach (Peer p in peers) p.socket.Close();
			if (listener != null) listener.Stop();
			listener = null;
			server = null;
			peers.Clear();
			incoming.Clear();
			pending.Clear();
			buffer.Clear();
			silentGroups.Clear();
			playerIndex = localPort = maxConnections = lastPlayer = lastViewID = 0;
			incomingPassword = "";
			isMessageQueueRunning = true;
			isServer = isClient = false;
			levelPrefix = 0;
			com.quavilor.renlavex.GSWAndroidPlugIn.LeaveNetwork();
		}

		internal static NetworkPlayer Player(int index)
		{
			foreach (Peer p in peers) if (p.welcomed && p.player.index == index) return p.player;
			return index == playerIndex ? player : new NetworkPlayer { index = index };
		}

		/// <summary>
		/// useNat is ignored: no NAT punchthrough is set up, unlike Unity.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (isServer || isClient) return NetworkConnectionError.AlreadyConnectedToServer;
			try
			{
				listener = new TcpListener(IPAddress.Loopback, listenPort);
				listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Start();
			}
			catch (SocketException e)
			{
				listener = null;
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			isServer = true;
			playerIndex = lastPlayer = 0;
			localPort = listenPort;
			maxConnections = connections;
			pending.Add(() => Tell("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort, string password)
		{
			if (isServer || isClient || server != null) return NetworkConnectionError.AlreadyConnectedToServer;
			TcpClient socket = new TcpClient();
			try { socket.Connect(IPAddress.Loopback, remotePort); }
			catch (SocketException)
			{
				socket.Close();
				pending.Add(() => Tell("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.NoError;
			}
			socket.NoDelay = true;
			server = new Peer { socket = socket, player = new NetworkPlayer { index = 0, portNumber = remotePort } };
			peers.Add(server);
			localPort = ((IPEndPoint)socket.Client.LocalEndPoint).Port;
			Write(server, Frame(Kind.Hello, w => w.Write(password ?? "")));
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { Disconnect(200); }
		/// <summary>
		/// timeout is ignored and the sockets close at once, whereas Unity waits up to this time
		/// for the disconnection notice to go out.
		/// </summary>
		public static void Disconnect(int timeout)
		{
			if (!isServer && !isClient && server == null) return;
			bool wasConnected = isServer || isClient;
			foreach (Peer p in peers.ToArray()) Close(p, true);
			if (listener != null) listener.Stop();
			listener = null;
			server = null;
			incoming.Clear();
			buffer.Clear();
			if (wasConnected) Tell("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			isServer = isClient = false;
			playerIndex = localPort = 0;
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (isClient) { Disconnect(); return; }
			foreach (Peer p in peers.ToArray())
				if (p.welcomed && p.player == target)
				{
					Close(p, sendDisconnectionNotification);
					pending.Add(() => Tell("OnPlayerDisconnected", p.player));
				}
		}

		public static void RemoveRPCs(NetworkPlayer player) { buffer.RemoveAll(b => b.sender == player.index && b.kind == Kind.Rpc); }

		public static void DestroyPlayerObjects(NetworkPlayer player)
		{
			DestroyOwned(player.index);
			buffer.RemoveAll(b => b.sender == player.index && b.kind == Kind.Instantiate);
			byte[] frame = Frame(Kind.DestroyObjects, w => w.Write(player.index));
			foreach (Peer p in peers) if (p.welcomed) Write(p, frame);
		}

		public static void SetSendingEnabled(int group, bool enabled) { if (enabled) silentGroups.Remove(group); else silentGroups.Add(group); }
		public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }
		/// <summary>
		/// Always false, whereas Unity checks whether this machine has a public IP address.
		/// </summary>
		public static bool HavePublicAddress() { return false; }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object made = Object.Instantiate(prefab, position, rotation);
			GameObject root = made is Component ? ((Component)made).gameObject : (GameObject)made;
			GameObject source = prefab is Component ? ((Component)prefab).gameObject : (GameObject)prefab;
			NetworkView view = root.GetComponent<NetworkView>();
			if (view != null) view.viewID = new NetworkViewID { id = ++lastViewID, ownerIndex = playerIndex };
			if (silentGroups.Contains(group) || (!isServer && !isClient)) return made;
			int ordinal = 0;
			foreach (GameObject go in Engine.objects)
				if (go == source) break;
				else if (go.asset && go.transform.parent == null && go.name == source.name) ordinal++;
			byte[] frame = Frame(Kind.Instantiate, w =>
			{
				w.Write(playerIndex);
				w.Write(lastViewID);
				w.Write(source.name);
				w.Write(ordinal);
				WriteArg(w, position);
				WriteArg(w, rotation);
			});
			Transmit(frame, Kind.Instantiate, playerIndex, null, true);
			return made;
		}

		// An RPC from this copy: mode is an RPCMode, or -1 with a target player.
		internal static void Send(NetworkView view, string name, int mode, int target, object[] args)
		{
			if (silentGroups.Contains(view.group)) return;
			int kind = mode & 3;
			if (mode < 0 ? target == playerIndex : kind == (int)RPCMode.All || (kind == (int)RPCMode.Server && !isClient))
				Invoke(view, name, args, playerIndex);
			if (!isServer && !isClient) return;
			byte[] frame = Frame(Kind.Rpc, w =>
			{
				w.Write(playerIndex);
				w.Write(view.Key());
				w.Write(name);
				w.Write(mode);
				w.Write(target);
				w.Write(args.Length);
				foreach (object a in args) WriteArg(w, a);
			});
			if (isClient) { if (mode >= 0 || target != playerIndex) Write(server, frame); return; }
			if (mode < 0) { foreach (Peer p in peers) if (p.welcomed && p.player.index == target) Write(p, frame); return; }
			if (kind != (int)RPCMode.Server) Transmit(frame, Kind.Rpc, 0, null, (mode & 4) != 0);
		}

		// Sends a frame to every client but one and keeps it for later ones when buffered (the server's part).
		static void Transmit(byte[] frame, Kind kind, int sender, Peer except, bool buffered)
		{
			if (isClient) { Write(server, frame); return; }
			foreach (Peer p in peers) if (p.welcomed && p != except) Write(p, frame);
			if (buffered) buffer.Add(new Buffered { sender = sender, kind = kind, frame = frame });
		}

		static void Invoke(NetworkView view, string name, object[] args, int sender)
		{
			GameObject go = view.gameObject;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || !m.IsDefined(typeof(RPC), true)) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] call = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						call[i] = i < args.Length ? args[i] : (ps[i].ParameterType == typeof(NetworkMessageInfo) ? (object)new NetworkMessageInfo { sender = Player(sender), timestamp = time, networkView = view } : null);
					try { m.Invoke(c, call); } catch (TargetInvocationException e) { Host.Fail(e.InnerException); }
					return;
				}
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + go.name + "'");
		}

		// Sends a network message to every script, as Unity does.
		static void Tell(string message, object arg = null)
		{
			foreach (GameObject go in Engine.Live())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && c.awoken) Engine.Send(c, message, arg);
		}

		static void DestroyOwned(int owner)
		{
			foreach (GameObject go in Engine.Live())
			{
				NetworkView v = go.GetComponent<NetworkView>();
				if (v != null && v.viewID.id != 0 && v.viewID.ownerIndex == owner) Object.Destroy(go);
			}
		}

		static void Close(Peer p, bool notify)
		{
			if (notify && p.welcomed && !p.ended) Write(p, Frame(Kind.Bye, w => { }));
			p.closed = true;
			p.socket.Close();
			peers.Remove(p);
		}

		// Reads the sockets and handles what came (called by the player loop at the start of each frame).
		internal static void Pump()
		{
			while (listener != null && listener.Pending())
			{
				TcpClient s = listener.AcceptTcpClient();
				s.NoDelay = true;
				peers.Add(new Peer { socket = s, player = new NetworkPlayer { portNumber = ((IPEndPoint)s.Client.RemoteEndPoint).Port } });
			}
			foreach (Peer p in peers.ToArray()) Read(p);
			if (!isMessageQueueRunning) return;
			Action[] local = pending.ToArray();
			pending.Clear();
			foreach (Action a in local) a();
			while (incoming.Count > 0 && isMessageQueueRunning)
			{
				KeyValuePair<Peer, byte[]> m = incoming[0];
				incoming.RemoveAt(0);
				if (!m.Key.closed) Handle(m.Key, m.Value);
			}
		}

		static void Read(Peer p)
		{
			Socket s = p.socket.Client;
			bool ended = false;
			try
			{
				byte[] chunk = new byte[8192];
				while (s.Available > 0) { int n = s.Receive(chunk); p.inbox.AddRange(new ArraySegment<byte>(chunk, 0, n)); }
				ended = s.Poll(0, SelectMode.SelectRead) && s.Available == 0;
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { ended = true; }
			while (p.inbox.Count >= 4)
			{
				int length = BitConverter.ToInt32(p.inbox.GetRange(0, 4).ToArray(), 0);
				if (p.inbox.Count < 4 + length) break;
				incoming.Add(new KeyValuePair<Peer, byte[]>(p, p.inbox.GetRange(4, length).ToArray()));
				p.inbox.RemoveRange(0, 4 + length);
			}
			if (ended && !p.ended)
			{
				p.ended = true;
				p.socket.Close();
				peers.Remove(p);
				incoming.Add(new KeyValuePair<Peer, byte[]>(p, null));
			}
		}

		static void Handle(Peer p, byte[] frame)
		{
			if (frame == null) { Lost(p, isServer || !p.welcomed ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection); return; }
			BinaryReader r = new BinaryReader(new MemoryStream(frame));
			Kind kind = (Kind)r.ReadByte();
			switch (kind)
			{
				case Kind.Hello:
					string password = r.ReadString();
					NetworkConnectionError error = incomingPassword != "" && password != incomingPassword ? NetworkConnectionError.InvalidPassword
						: connections.Length >= maxConnections ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
					if (error != NetworkConnectionError.NoError) { Write(p, Frame(Kind.Refuse, w => w.Write((int)error))); Close(p, false); return; }
					p.welcomed = true;
					p.player.index = ++lastPlayer;
					Write(p, Frame(Kind.Welcome, w => w.Write(p.player.index)));
					foreach (Buffered b in buffer) Write(p, b.frame);
					Tell("OnPlayerConnected", p.player);
					break;
				case Kind.Welcome:
					p.welcomed = true;
					playerIndex = r.ReadInt32();
					isClient = true;
					Tell("OnConnectedToServer");
					break;
				case Kind.Refuse:
					NetworkConnectionError refused = (NetworkConnectionError)r.ReadInt32();
					Close(p, false);
					server = null;
					Tell("OnFailedToConnect", refused);
					break;
				case Kind.Bye:
					Close(p, false);
					Lost(p, NetworkDisconnection.Disconnected);
					break;
				case Kind.Rpc:
					int sender = r.ReadInt32();
					string key = r.ReadString(), name = r.ReadString();
					int mode = r.ReadInt32(), target = r.ReadInt32();
					object[] args = new object[r.ReadInt32()];
					for (int i = 0; i < args.Length; i++) args[i] = ReadArg(r);
					if (isServer && (mode < 0 ? target != 0 : (mode & 3) != (int)RPCMode.Server))
					{
						if (mode < 0) { foreach (Peer q in peers) if (q.welcomed && q.player.index == target) Write(q, frame); return; }
						Transmit(frame, Kind.Rpc, sender, p, (mode & 4) != 0);
					}
					NetworkView view = FindView(key);
					if (view != null) Invoke(view, name, args, sender);
					else Debug.LogError("Could't invoke RPC function '" + name + "' because the networkView '" + key + "' doesn't exist");
					break;
				case Kind.Instantiate:
					int owner = r.ReadInt32(), id = r.ReadInt32();
					string prefabName = r.ReadString();
					int ordinal = r.ReadInt32();
					Vector3 position = (Vector3)ReadArg(r);
					Quaternion rotation = (Quaternion)ReadArg(r);
					if (isServer) Transmit(frame, Kind.Instantiate, owner, p, true);
					GameObject prefab = null;
					foreach (GameObject go in Engine.objects)
						if (go.asset && go.transform.parent == null && go.name == prefabName && ordinal-- == 0) { prefab = go; break; }
					if (prefab == null) { Debug.LogError("Network.Instantiate: no prefab named '" + prefabName + "' here"); return; }
					GameObject made = (GameObject)Object.Instantiate(prefab, position, rotation);
					NetworkView madeView = made.GetComponent<NetworkView>();
					if (madeView != null) madeView.viewID = new NetworkViewID { id = id, ownerIndex = owner };
					break;
				case Kind.DestroyObjects:
					DestroyOwned(r.ReadInt32());
					break;
			}
		}

		// A peer has gone: the server loses a player, a client its server (or its attempt to connect).
		static void Lost(Peer p, NetworkDisconnection how)
		{
			if (isServer) { if (p.welcomed) Tell("OnPlayerDisconnected", p.player); return; }
			if (p != server) return;
			server = null;
			if (!p.welcomed) { Tell("OnFailedToConnect", NetworkConnectionError.ConnectionFailed); return; }
			isClient = false;
			playerIndex = localPort = 0;
			Tell("OnDisconnectedFromServer", how);
		}

		static NetworkView FindView(string key)
		{
			foreach (GameObject go in Engine.Live())
			{
				NetworkView v = go.GetComponent<NetworkView>();
				if (v != null && v.Key() == key) return v;
			}
			return null;
		}

		static byte[] Frame(Kind kind, Action<BinaryWriter> body)
		{
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write((byte)kind);
			body(w);
			w.Flush();
			return m.ToArray();
		}

		static void Write(Peer p, byte[] frame)
		{
			if (p.closed || p.ended) return;
			try
			{
				NetworkStream s = p.socket.GetStream();
				s.Write(BitConverter.GetBytes(frame.Length), 0, 4);
				s.Write(frame, 0, frame.Length);
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
		}

		static void WriteArg(BinaryWriter w, object a)
		{
			if (a is int) { w.Write((byte)1); w.Write((int)a); }
			else if (a is float) { w.Write((byte)2); w.Write((float)a); }
			else if (a is string) { w.Write((byte)3); w.Write((string)a); }
			else if (a is bool) { w.Write((byte)4); w.Write((bool)a); }
			else if (a is Vector3) { Vector3 v = (Vector3)a; w.Write((byte)5); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
			else if (a is Quaternion) { Quaternion q = (Quaternion)a; w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
			else if (a is NetworkPlayer) { w.Write((byte)7); w.Write(((NetworkPlayer)a).index); w.Write(((NetworkPlayer)a).portNumber); }
			else if (a is NetworkViewID) { w.Write((byte)8); w.Write(((NetworkViewID)a).id); w.Write(((NetworkViewID)a).ownerIndex); }
			else throw new ArgumentException("RPC argument of type " + (a == null ? "null" : a.GetType().Name) + " can't be sent");
		}

		static object ReadArg(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadInt32();
				case 2: return r.ReadSingle();
				case 3: return r.ReadString();
				case 4: return r.ReadBoolean();
				case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 6: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 7: return new NetworkPlayer { index = r.ReadInt32(), portNumber = r.ReadInt32() };
				default: return new NetworkViewID { id = r.ReadInt32(), ownerIndex = r.ReadInt32() };
			}
		}
	}
}
