// Stand-in for the Android plug-in's native side (the device): its multicast and Group Play. The copies of the
// game on this machine meet in one folder (Host.lanFolder). Multicast carries real UDP datagrams over 127.0.0.1
// only: each copy binds its own loopback port, lists it in the folder under the group address and port it
// joined, and sends to every port listed there (its own included, as multicast loops back), never to the group
// address itself. Group Play puts the copies that start it in one group whose first member is its server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace com.quavilor.renlavex
{
	public partial class GSWAndroidPlugIn
	{
		static UdpClient multicast;
		static string multicastEntry;       // "udp <address> <port> <own port>" in the folder
		static string remoteAddress = "";
		static string groupEntry;           // "group <number>" in the folder; the lowest number is the server
		static bool groupRunning;
		static string ownFolder;

		static string Folder()
		{
			string folder = Host.lanFolder ?? (ownFolder ?? (ownFolder = Path.Combine(Path.GetTempPath(), "lan-" + Guid.NewGuid().ToString("N"))));
			Directory.CreateDirectory(folder);
			return folder;
		}

		static List<string> Entries(string prefix)
		{
			List<string> names = new List<string>();
			foreach (string f in Directory.GetFiles(Folder()))
				if (Path.GetFileName(f).StartsWith(prefix)) names.Add(Path.GetFileName(f));
			names.Sort(StringComparer.Ordinal);
			return names;
		}

		public void startMulticast(string address, int port)
		{
			stopMulticast();
			multicast = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			multicastEntry = "udp " + address + " " + port + " " + ((IPEndPoint)multicast.Client.LocalEndPoint).Port;
			File.WriteAllText(Path.Combine(Folder(), multicastEntry), "");
		}

		public void sendMulticast(string message, int ttl)
		{
			if (multicast == null) return;
			byte[] data = Encoding.UTF8.GetBytes(message);
			foreach (string entry in Entries(multicastEntry.Substring(0, multicastEntry.LastIndexOf(' ') + 1)))
				multicast.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, int.Parse(entry.Substring(entry.LastIndexOf(' ') + 1))));
		}

		public string receiveMulticast()
		{
			if (multicast == null || multicast.Available == 0) return "";
			IPEndPoint from = null;
			byte[] data = multicast.Receive(ref from);
			remoteAddress = from.Address.ToString();
			return Encoding.UTF8.GetString(data);
		}

		public string getRemoteIPAddress() { return remoteAddress; }

		public void stopMulticast()
		{
			if (multicast == null) return;
			multicast.Close();
			multicast = null;
			File.Delete(Path.Combine(Folder(), multicastEntry));
		}

		public void startGroupPlay()
		{
			for (int n = 0; groupEntry == null; n++)
			{
				try { File.Open(Path.Combine(Folder(), "group " + n.ToString("D4")), FileMode.CreateNew).Close(); groupEntry = "group " + n.ToString("D4"); }
				catch (IOException) { }
			}
		}

		public bool isGroupPlayReady() { return groupEntry != null; }
		public bool runGroupPlay() { return groupRunning = groupEntry != null; }
		public bool isGroupPlayConnected() { return groupRunning && Entries("group ").Count > 1; }
		public bool isGroupPlayServer() { return groupRunning && Entries("group ")[0] == groupEntry; }
		public int groupPlayVersion() { return 1; }
		public string groupPlayVersionString() { return "1.0"; }

		// Stops multicast and leaves the group (when the device shuts the plug-in down, and when the host resets).
		internal static void LeaveNetwork()
		{
			if (multicast != null) { multicast.Close(); File.Delete(Path.Combine(Folder(), multicastEntry)); }
			if (groupEntry != null) File.Delete(Path.Combine(Folder(), groupEntry));
			multicast = null;
			groupEntry = null;
			groupRunning = false;
			remoteAddress = "";
		}
	}
}
