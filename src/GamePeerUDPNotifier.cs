/*
 * Finds other players on the local network over multicast through the plug-in instance.
 * StartMonitor joins the group and starts two coroutines. RepeatSending re-broadcasts every queued
 * message each sendingPeriod as gameName, GUID, port and text joined by ':##:'.
 * ProcessReceivedMessage polls for packets, drops those not starting with gameName or carrying
 * this object's GUID, and hands the rest to the listener from SetGamePeerListener. StopMonitor,
 * also run on destroy, ends both loops, clears the queue and leaves the group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GamePeerUDPNotifier : MonoBehaviour 
{
	/// <summary>
	/// A queued outgoing message: a permanent one repeats until removed, a timed one until its
	/// duration drops below zero. Equality and hashing use the text alone.
	/// </summary>
	public class BroadcastPeerMessage
	{
		public string message;
		public float duration;
		public bool isPermanent;
		public BroadcastPeerMessage(string message)
		{
			this.message = message;
			this.duration = 0.0f;
			this.isPermanent = true;
		}

		public BroadcastPeerMessage(string message, float duration)
		{
			this.message = message;
			this.isPermanent = false;
			this.duration = duration;
		}

		public override bool Equals(object obj)
		{
			BroadcastPeerMessage other = obj as BroadcastPeerMessage;
			return (other != null && this.message.Equals(other.message));
		}

		public override int GetHashCode()
		{
			return message.GetHashCode();
		}
	}

	public class ReceivedPeerMessage
	{
		public string ipAddress;
		public string message;

		public ReceivedPeerMessage(string ipAddress, string message)
		{
			this.ipAddress = ipAddress;
			this.message = message;
		}
	}

	public delegate void GamePeerListener(string ipAddress, string guid, string msg);

	public GalaxySoccerWarsAndroidPlugIn gswPlugIn;

	public string gameName;
	public string remoteIPAdress;
	
	public string multicastAddress = "230.1.2.100";
	public int multicastTTL = 5;
	
	public static int readTimeOutMilli = 10;
	
	public int port = 25000;

	public int sendCount;
	public int receiveCount;
	public float sendingPeriod;

	public int sendingQueueCount;

	/// <summary>
	/// Made fresh per object in Awake; receivers compare it to skip their own broadcasts.
	/// </summary>
	public string myGUID;

	LinkedList<BroadcastPeerMessage> sendingMessageQueue;

	GamePeerListener gamePeerListener;

	private bool isSending;
	private bool isReceiving;

	private bool isStarted;

	void Awake()
	{
		isSending = false;
		isReceiving = false;

		myGUID = Guid.NewGuid().ToString();

		sendingMessageQueue = new LinkedList<BroadcastPeerMessage>();

	}

	void Start () 
	{
		sendCount = 0;
		receiveCount = 0;
		// Only the coroutines do work, and they keep running while the component is disabled.
		this.enabled = false;

		gswPlugIn = GalaxySoccerWarsAndroidPlugIn.instance;

		if(!gswPlugIn)
		{
			Debug.LogError("GamePeerUDPNotifier : gswPlugIn is null.");
		}
	}

	void OnDestroy()
	{
		StopMonitor();
	}

	public void SetGamePeerListener(GamePeerListener listener)
	{
		this.gamePeerListener = listener;
	}

	public void StartMonitor()
	{
		if(!isStarted)
		{
			Debug.Log("StartMonitor : Port = "+port);

			gswPlugIn = GalaxySoccerWarsAndroidPlugIn.instance;
			gswPlugIn.StartMulticast(multicastAddress, port);
			
			StartCoroutine(ProcessReceivedMessage());
			StartCoroutine(RepeatSending());
			
			isStarted = true;
		}
	}

	public void StopMonitor()
	{
		if(isStarted)
		{
			this.StopSending();
			// The loops end now, not at their next wait, so a StartMonitor right after runs only
			// its own.
			StopAllCoroutines();

			isStarted = false;
			isReceiving = false;

			sendingMessageQueue.Clear();

			Debug.Log("CLOSE SOCKET");
			gswPlugIn.StopMulticast();
		}
	}

	public void SendPeerMessage(string message)
	{
		// Duplicate texts are merged: a text that is already queued is made permanent instead of
		// being queued twice.
		foreach(BroadcastPeerMessage queuedMsg in sendingMessageQueue)
		{
			if(queuedMsg.message.Equals(message))
			{
				queuedMsg.isPermanent = true;
				return;
			}
		}

		sendingMessageQueue.AddLast(new BroadcastPeerMessage(message));
	}
	
	public void SendPeerMessage(string message, float duration)
	{
		// A queued text keeps the longer of its remaining and new duration, and keeps its
		// permanence. Example: with 2 s left, a call with 5 gives 5, and a call with 1 leaves 2.
		foreach(BroadcastPeerMessage queuedMsg in sendingMessageQueue)
		{
			if(queuedMsg.message.Equals(message))
			{
				if(queuedMsg.duration < duration)
				{
					queuedMsg.duration = duration;
				}

				return;
			}
		}
		sendingMessageQueue.AddLast(new BroadcastPeerMessage(message, duration));
	}


	public void StopSendingPeerMessage(string message)
	{
		BroadcastPeerMessage queuedMsg = null;

		for(LinkedListNode<BroadcastPeerMessage> node = sendingMessageQueue.First;
		    node != null;
		    node = node.Next)
		{
			queuedMsg = node.Value;
			
			// The send methods keep at most one entry per text, so the first match is the only
			// one.
			if(queuedMsg.message.Equals(message))
			{
				sendingMessageQueue.Remove(node);
				
				break;
			}
		}
	}

	public void StopSending()
	{
		isSending = false;
	}

	IEnumerator RepeatSending()
	{
		this.isSending = true;
		
		while(isSending)
		{
			this.sendingQueueCount = sendingMessageQueue.Count;
			
			if(this.sendingQueueCount > 0)
			{
				BroadcastPeerMessage queuedMsg = null;
				LinkedListNode<BroadcastPeerMessage> node = sendingMessageQueue.First;

				while(node != null)
				{
					queuedMsg = node.Value;

					string tmpMsg = this.gameName + ":##:" + myGUID + ":##:" + port + ":##:"+ queuedMsg.message;

					Debug.Log("Broadcast Message : "+tmpMsg);

					gswPlugIn.SendMulticast(tmpMsg, multicastTTL);
					
					this.sendCount++;
					// Example: duration 1 with sendingPeriod 0.5 is sent three times, reaching
					// -0.5 on the third send, and is then removed.
					queuedMsg.duration -= sendingPeriod;
					
					// Next is read before Remove, which detaches the node from the list.
					LinkedListNode<BroadcastPeerMessage> nextMsg = node.Next;

					if(!queuedMsg.isPermanent && queuedMsg.duration < 0.0f)
					{
						sendingMessageQueue.Remove(node);
					}
					
					node = nextMsg;
				}
			}
			
			yield return new WaitForSeconds(sendingPeriod);
		}
	}

	IEnumerator ProcessReceivedMessage()
	{
		this.isReceiving = true;
		
		string guid;
		string recvMsg;
		string msg;
		bool isMine;
		
		while(isReceiving)
		{
			recvMsg = gswPlugIn.ReceiveMulticast();
			// Null or empty means nothing is waiting, and the loop polls again after 0.1 s; after
			// a packet it checks again the next frame.
			if(recvMsg!=null && recvMsg.Length>0)
			{
				// The sender address is recorded for any packet, even one from another game.
				remoteIPAdress = gswPlugIn.GetRemoteIPAddress();

				if(recvMsg!=null && recvMsg.StartsWith(gameName))
				{
					string[] seperator = new string[1];
					seperator[0] = ":##:";

					string[] strToken = recvMsg.Split(seperator, System.StringSplitOptions.RemoveEmptyEntries);
					
					// Exactly four non-empty parts are required, so a text containing the
					// separator, or an empty field, drops the packet. The port part is not read.
					if(strToken.Length ==4)
					{
						guid = strToken[1];
						
						msg = strToken[3];
						isMine = false;
						
						// Is Mine ?
						if(this.myGUID.Equals(guid))
						{
							isMine = true;
						}
						
						if(!isMine)
						{
							Debug.Log("ReceiveData : message from "+ remoteIPAdress+ ", msg = "+ msg);
							
							this.receiveCount++;
							
							gamePeerListener(remoteIPAdress, guid, msg);
						}
					}
				}

				yield return null;
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
	
	/// <summary>
	/// Gives two peers an order. It returns 0 for the same GUID, ±1 by string hash, ±2 by length
	/// when the hashes tie, and ±3 by the first differing character. The result is positive when
	/// this object's value is the larger. It returns 100 only if every step ties without Equals
	/// matching.
	/// </summary>
	public int CompareGUID(string guid)
	{
		if(this.myGUID.Equals(guid))
		{
			return 0;
		}

		int hashCodeMe = this.myGUID.GetHashCode();
		int hashCodeOther = guid.GetHashCode();

		if(hashCodeMe != hashCodeOther)
		{
			if(hashCodeMe > hashCodeOther)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		char[] myChars = this.myGUID.ToCharArray();
		char[] otherChars = guid.ToCharArray();

		if(myChars.Length != otherChars.Length)
		{
			if(myChars.Length > otherChars.Length)
			{
				return 2;
			}
			else
			{
				return -2;
			}
		}

		for(int i=0, n=myChars.Length; i<n; i++)
		{
			if(myChars[i] == otherChars[i])
			{
				continue;
			}

			if(myChars[i] > otherChars[i])
			{
				return 3;
			}
			else
			{
				return -3;
			}
		}

		Debug.LogError("CompareGUID : FAILED : "+ this.myGUID + "<=>"+ guid);

		return 100;
	}
}
