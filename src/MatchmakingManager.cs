/*
 * Runs one Oculus quick match. QueueForMatch enqueues into the pool named by the current
 * scenario's server name. The platform's match-found notification joins the room and remembers its
 * ID. The join callback reports the outcome through EnqueueResultCallback and registers the room's
 * users with the P2P manager, this user as LocalPlayer and others as remote players. Room update
 * notifications for the same room add users who arrive later. Start must run before queueing,
 * since it registers both notification handlers.
 */
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class MatchmakingManager : MonoBehaviour
{
	private const string NORMAL_POOL = "NORMAL_QUICKMATCH";
	/// <summary>
	/// Zero means no room is joined. EndMatch uses it to decide whether to leave.
	/// </summary>
	private ulong m_matchRoom = 0;
	private OnEnqueueResult m_enqueueCallback;
	private OnMatchPlayerAdded m_playerCallback;

	public void Start()
	{
		Matchmaking.SetMatchFoundNotificationCallback(MatchFoundCallback);
		Rooms.SetUpdateNotificationCallback(MatchmakingRoomUpdateCallback);
	}


	public delegate void OnEnqueueResult(bool successful);
	/// <summary>
	/// Write-only for callers. It is invoked without a null check on enqueue errors and join
	/// results, so it must be assigned before QueueForMatch.
	/// </summary>
	public OnEnqueueResult EnqueueResultCallback
	{
		private get
		{
			return m_enqueueCallback;
		}
		set
		{
			m_enqueueCallback = value;
		}
	}

	public delegate Player OnMatchPlayerAdded(int slot, User user);
	public OnMatchPlayerAdded MatchPlayerAddedCallback
	{
		private get
		{
			return m_playerCallback;
		}
		set
		{
			m_playerCallback = value;
		}
	}

	public void QueueForMatch()
	{
		string server = IController<GameController>.Instance.ScenarioManager.CurrentScenarioToLoad.ServerName;
		Matchmaking.Enqueue(server, null).OnComplete(MatchmakingEnqueueCallback);
	}

	private void MatchmakingEnqueueCallback(Message msg)
	{
		Debug.Log("MatchmakingEnqueueCallback");
		// A successful enqueue reports nothing; success is reported only once the match room has
		// been joined.
		if (msg.IsError)
		{
			Debug.Log(msg.GetError().Message);
			EnqueueResultCallback.Invoke(false);
			return;
		}
	}

	/// <summary>
	/// Callback after ensure both users accepted
	/// </summary>
	/// <param name="msg">Message reply</param>
	private void MatchFoundCallback(Message<Room> msg)
	{
		Debug.Log("MatchFoundCallback");
		// The room ID is stored before the join completes, so that update notifications for this
		// room are recognised.
		m_matchRoom = msg.Data.ID;
		Matchmaking.JoinRoom(msg.Data.ID, true).OnComplete(MatchmakingJoinRoomCallback);
	}

	private void MatchmakingJoinRoomCallback(Message<Room> msg)
	{
		if (msg.IsError)
		{
			Debug.Log(msg.GetError().Message);
			EnqueueResultCallback.Invoke(false);
			return;
		}

		Debug.Log("Match found and room joined " + m_matchRoom);
		EnqueueResultCallback.Invoke(true);

		Debug.Log("[1] Users on room: " + msg.Data.UsersOptional.Count);
		foreach (User user in msg.Data.UsersOptional)
		{
			RemotePlayer remotePlayer = new RemotePlayer();
			remotePlayer.User = user;

			// Other users are added once per ID. This user becomes LocalPlayer only if none exists
			// yet, so repeated joins don't replace it.
			if (PlatformManager.MyID != user.ID)
			{
				if (!PlatformManager.P2P.RemotePlayers.ContainsKey(remotePlayer.User.ID))
				{
					PlatformManager.P2P.AddRemotePlayer(remotePlayer);
				}
			}
			else if (PlatformManager.P2P.LocalPlayer == null)
			{
				PlatformManager.P2P.LocalPlayer = new LocalPlayer();
				PlatformManager.P2P.LocalPlayer.User = user;
			}
		}
	}

	/// <summary>
	/// Callback when the matched room is updated
	/// </summary>
	/// <param name="msg">Message reply</param>
	private void MatchmakingRoomUpdateCallback(Message<Room> msg)
	{
		Debug.Log("MatchmakingRoomUpdateCallback");
		if (msg.IsError)
		{
			PlatformManager.TerminateWithError(msg);
			return;
		}

		// Updates for any other room are only logged.
		if (msg.Data.ID == m_matchRoom)
		{
			Debug.Log("[2] Users on room: " + msg.Data.UsersOptional.Count);
			foreach (User user in msg.Data.UsersOptional)
			{
				if (PlatformManager.MyID != user.ID && !PlatformManager.P2P.RemotePlayers.ContainsKey(user.ID))
				{
					Debug.Log("Adding user: " + user.OculusID);
					RemotePlayer remotePlayer = new RemotePlayer();
					remotePlayer.User = user;
					PlatformManager.P2P.AddRemotePlayer(remotePlayer);
				}
			}
		}
		else
		{
			Debug.Log("msg.Data.ID != m_matchRoom (ID: " + msg.Data.ID + ", Room: " + m_matchRoom + ")");			
		}
	}

	public void EndMatch()
	{
		Debug.Log("EndMatch room: " + m_matchRoom);
		// The guard and the reset to 0 make a second call a no-op.
		if (m_matchRoom != 0)
		{
			Debug.Log("EndMatch room leaved.");
			Rooms.Leave(m_matchRoom);
			m_matchRoom = 0;
		}
	}

	public void LeaveQueue()
	{
		// The queue is cancelled first, then any joined room is left.
		Matchmaking.Cancel();
		EndMatch();
	}	
}
