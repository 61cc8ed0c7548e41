/*
 * AddRemotePlayer registers each player by ID and derives the local connection role from the IDs.
 * The callback set in Start turns state changes of registered peers into the three flags;
 * Timeouted and Disconnected stay set until CloseAll. Each recorded local avatar packet is
 * serialized once and sent unreliably to all registered players, while Update drains incoming
 * packets every frame into the sender's avatar. CloseAll also stops voice for each player before
 * clearing.
 */
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

/// <summary>
/// The peer-to-peer link with the remote players: who connects, the connection state, and the avatar packets.
/// </summary>
public class P2PManager : MonoBehaviour
{
	public Dictionary<ulong, RemotePlayer> RemotePlayers = new Dictionary<ulong, RemotePlayer>();
	public LocalPlayer LocalPlayer;
	public bool P2PConnected;
	public bool Timeouted;
	public bool Disconnected;

	void Start()
	{
		Net.SetConnectionStateChangedCallback(ConnectionStateChangedCallback);
	}

	/// <summary>
	/// Returns whichever entry the dictionary enumerates first, or null when no player is
	/// registered.
	/// </summary>
	public RemotePlayer GetFirstRemotePlayer()
	{
		foreach (RemotePlayer remotePlayer in RemotePlayers.Values)
		{
			return remotePlayer;
		}
		return null;
	}

	public void AddRemotePlayer(RemotePlayer remotePlayer)
	{
		// A second player with the same ID makes Add throw before any role is set.
		RemotePlayers.Add(remotePlayer.ID, remotePlayer);
		if (LocalPlayer == null)
		{
			LocalPlayer = new LocalPlayer();
		}
		// The higher ID is the server and connects; the other side accepts its request.
		LocalPlayer.IsServer = PlatformManager.MyID > remotePlayer.ID;
		if (LocalPlayer.IsServer)
		{
			Net.Connect(remotePlayer.ID);
		}
	}

	private void ConnectionStateChangedCallback(Message<NetworkingPeer> msg)
	{
		Debug.Log("Connection state of " + msg.Data.ID + ": " + msg.Data.State);
		if (!RemotePlayers.ContainsKey(msg.Data.ID))
		{
			return;
		}
		switch (msg.Data.State)
		{
			case PeerConnectionState.Connected:
				P2PConnected = true;
				break;
			case PeerConnectionState.Timeout:
				P2PConnected = false;
				Timeouted = true;
				break;
			case PeerConnectionState.Closed:
				P2PConnected = false;
				Disconnected = true;
				break;
		}
	}

	public void OnLocalAvatarPacketRecorded(object sender, OvrAvatar.PacketEventArgs args)
	{
		byte[] bytes = args.Packet.ToBytes();
		foreach (ulong id in RemotePlayers.Keys)
		{
			Net.SendPacket(id, bytes, SendPolicy.Unreliable);
		}
	}

	void Update()
	{
		Packet packet;
		while ((packet = Net.ReadPacket()) != null)
		{
			byte[] bytes = new byte[packet.Size];
			packet.ReadBytes(bytes);
			RemotePlayer remotePlayer;
			// Packets from unknown senders, or for a player without a live avatar, are dropped but
			// still disposed.
			if (RemotePlayers.TryGetValue(packet.SenderID, out remotePlayer) && remotePlayer.OvrAvatar)
			{
				remotePlayer.OvrAvatar.QueuePacket(OvrAvatarPacket.FromBytes(bytes));
			}
			packet.Dispose();
		}
	}

	/// <summary>
	/// Closes the connections and forgets the players, ready for the next match.
	/// </summary>
	public void CloseAll()
	{
		foreach (ulong id in RemotePlayers.Keys)
		{
			Net.Close(id);
			Voip.Stop(id);
		}
		RemotePlayers.Clear();
		LocalPlayer = null;
		P2PConnected = false;
		Timeouted = false;
		Disconnected = false;
	}
}
