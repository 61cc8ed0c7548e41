/*
 * Hosts the Oculus platform for the scene and is reached through the static Instance. Awake
 * initialises the platform core and requests the logged-in user. Update pumps Request.RunCallbacks
 * every frame, which is where asynchronous platform responses, including those the other managers
 * wait on, are delivered. Online play runs IDLE, then WAITING_IN_QUEUE through PlayOnline, then
 * WAITING_TO_SETUP_MATCH when the match room is joined. A failure at any step goes through Cancel,
 * back to IDLE and single player. Incoming peer connection requests are accepted as they come.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class PlatformManager : MonoBehaviour 
{
	#region Property
	/// <summary>
	/// Set in Awake. MyID and P2P read through it, so they need Awake to have run.
	/// </summary>
	public static PlatformManager Instance;
	public enum MatchState
	{
		IDLE,
		WAITING_IN_QUEUE,
		WAITING_TO_SETUP_MATCH
	}
	public MatchState CurrentState = MatchState.IDLE;
	public P2PManager P2PManager;
	public VoipManager VoipManager;
	public AvatarManager AvatarManager;
	public MatchmakingManager MatchmakingManager;
	public GameObject MatchmakingMessageBoxPrefab;
	private Room ConnectedRoom;
	public GameObject PrefabLocalAvatar;
	public GameObject PrefabRemoteAvatar;
	public GameObject[] SpawnPoints;
	private Dictionary<ulong, GameObject> UsersToReceive;
	private Dictionary<ulong, GameObject> UsersToSend;
	private bool AmIServer;
	/// <summary>
	/// Stays 0 until GetLoggedInUserCallback succeeds. ConnectUsers waits on that, and MyID returns
	/// 0 until then.
	/// </summary>
	private ulong currentUserID;
	#endregion

	#region MonoBehaviour

	#region Awake & Start
	/// <summary>
	/// Awake: Inicialize Oculus Core
	/// </summary>
	public void Awake()
    {
		Instance = this;
		currentUserID = 0;
		Core.Initialize();
		Users.GetLoggedInUser().OnComplete(GetLoggedInUserCallback);
		// Callbacks are pumped once here as well as every frame in Update.
		Request.RunCallbacks();
	}

	/// <summary>
	/// Start: Set variables
	/// </summary>
	void Start ()
	{
		// Spawn points are gathered by tag once, so objects tagged later are not included.
		SpawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
		UsersToReceive = new Dictionary<ulong, GameObject>();
		UsersToSend = new Dictionary<ulong, GameObject>();
		Net.SetPeerConnectRequestCallback(PeerConnectRequestCallback);
	}

	void Update()
	{
		Request.RunCallbacks();
	}
	#endregion
	
	#endregion

	#region OculusMultiplayer
	public static ulong MyID
	{
		get
		{
			return Instance.currentUserID;
		}
	}

	public static P2PManager P2P
	{
		get
		{
			return Instance.P2PManager;
		}
	}

	/// <summary>
	/// Queues in the current scenario's pool; the state moves on once the match room is joined.
	/// </summary>
	public void PlayOnline()
	{
		CurrentState = MatchState.WAITING_IN_QUEUE;
		// The result handler is assigned before queueing, because MatchmakingManager invokes it
		// without a null check.
		MatchmakingManager.EnqueueResultCallback = OnEnqueueResult;
		MatchmakingManager.QueueForMatch();
	}

	private void OnEnqueueResult(bool successful)
	{
		if (successful)
		{
			CurrentState = MatchState.WAITING_TO_SETUP_MATCH;
		}
		else
		{
			// A failed enqueue or a failed room join both end here and undo matchmaking entirely.
			Cancel();
		}
	}

	/// <summary>
	/// Leaves the queue and the room and closes the peers; the ride goes on as a single player.
	/// </summary>
	public void Cancel()
	{
		// Leaves the queue and any room first, then closes peers, and only then resets state and
		// switches the simulation to single player.
		MatchmakingManager.LeaveQueue();
		P2PManager.CloseAll();
		CurrentState = MatchState.IDLE;
		IController<GameController>.Instance.SimulationType = SimulationType.SINGLEPLAYER;
	}

	public static void TerminateWithError(Message msg)
	{
		Debug.LogError(msg.GetError().Message);
		Instance.Cancel();
	}

	#region Matchmaking Process

	private IEnumerator Matchmaking()
	{
		Debug.Log("Matchmaking");
		yield return new WaitForSeconds(2.0f);
	}

	private void GetUserConnected(Message<Room> message)
	{
		Debug.Log("GetUserConnected");
		StartCoroutine(ConnectUsers(message));
	}

	private IEnumerator ConnectUsers(Message<Room> message)
	{
		Debug.Log("ConnectUsers");
		// Waits frame by frame until the logged-in user ID is known, because the role comparison
		// below needs it.
		while (currentUserID == 0)
		{
			yield return null;
		}

		Oculus.Platform.Matchmaking.JoinRoom(message.GetRoom().ID, false);
		ConnectedRoom = message.GetRoom();

		for (int i = 0; i < ConnectedRoom.UsersOptional.Count; i++)
		{
			if (ConnectedRoom.UsersOptional[i].ID != currentUserID)
			{
				var userID = ConnectedRoom.UsersOptional[i].ID;
				// The higher ID takes the server role. For example, with me 9 and peer 5 this side
				// calls Net.Connect and records 5 in UsersToSend, while peer 5 records 9 in
				// UsersToReceive. AvatarManager's voice connection is started by the lower ID
				// instead.
				AmIServer = currentUserID > userID;
				// Connect is called only for a user in neither dictionary, so a repeated room
				// message doesn't reconnect.
				if(!UsersToSend.ContainsKey(userID) && !UsersToReceive.ContainsKey(userID) && AmIServer)
				{
					Net.Connect(userID);
					Debug.Log("Called user to connect " + currentUserID);
				}

				if(AmIServer && !UsersToSend.ContainsKey(userID))
				{
					// Values are null placeholders; only the keys are used here.
					UsersToSend.Add(userID, null);
				}
				else if (!AmIServer && !UsersToReceive.ContainsKey(userID))
				{
					UsersToReceive.Add(userID, null);
				}
			}
		}
	}
	#endregion

	#region Show Avatars

	private void ShowLocalAvatar(ulong roomID)
	{
		// Changes the component on the prefab asset itself, not on a spawned instance.
		OvrAvatar ovrAvatar = PrefabLocalAvatar.GetComponent<OvrAvatar>();
		ovrAvatar.oculusUserID = roomID;
		ovrAvatar.ShowFirstPerson = true;
		ovrAvatar.ShowThirdPerson = false;
	}

	private void ShowRemoteAvatar(ulong roomID)
	{
		OvrAvatar ovrAvatar = PrefabRemoteAvatar.GetComponent<OvrAvatar>();
		ovrAvatar.oculusUserID = roomID;
		ovrAvatar.ShowFirstPerson = false;
		ovrAvatar.ShowThirdPerson = true;
	}

	#endregion
	#endregion

	#region CallbackFunctions
	private void GetLoggedInUserCallback(Message<User> message)
	{
		Debug.Log("GetLoggedInUserCallback");
		if (message.Data != null && !message.IsError)
		{
			currentUserID = message.Data.ID;
			Debug.Log("Usuário: " + message.Data.ID);
		}
		else
		{
			// Any failure, or missing user data, leaves currentUserID at 0.
			Debug.LogError(message.GetError().Code + " " + message.GetError().Message);
		}
	}

	private void PeerConnectRequestCallback(Message<NetworkingPeer> msg)
	{
		// Every peer's request is accepted without checking who sent it.
		Net.Accept(msg.Data.ID);
		Debug.Log("User Connected by Net " + currentUserID);
	}
	#endregion
}
