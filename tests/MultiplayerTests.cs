/*
 * Tests matchmaking and peer-to-peer riding against the stubbed PlatformService. A multi-mode load
 * queues the local user in the first scenario's pool. A peer is then added, and the tests check
 * the match state, the connection roles, seating and voice. The two helpers find an avatar by
 * Oculus user ID and read the matchmaking message text. Roles and seats depend on comparing user
 * IDs, so the peer IDs 2000 and 500 fall on either side of Scenes.MyID.
 */
using System.Linq;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;
using Xunit;

public class MultiplayerTests : GameTest
{
	static OvrAvatar Avatar(ulong id)
	{
		// Single throws unless exactly one avatar has the ID, so it also asserts that no duplicate
		// avatar was spawned.
		return Object.FindObjectsOfType<OvrAvatar>().Single(avatar => avatar.oculusUserID == id);
	}

	static string MessageText
	{
		get { return Object.FindObjectOfType<MatchmakingMessageBox>().Message1.text; }
	}

	[Fact]
	public void TwoPlayersAreMatchedConnectedAndRideTogether()
	{
		Load(true, "multi");
		Assert.Equal(GameStateEnum.LOADED, State);
		Assert.Equal(Scenes.MyID, PlatformService.Pools["ALPINE_LIFT"].Single().ID);

		// Within 0.1 s the match is only waiting to be set up and the message reports a found
		// player; four more seconds complete it.
		Scenes.AddSecondPlayer(2000);
		Scenes.Run(0.1f);
		Assert.Equal(PlatformManager.MatchState.WAITING_TO_SETUP_MATCH, Game.PlatformManager.CurrentState);
		Assert.Equal(Language.Get("PLAYER_FOUND"), MessageText);
		Scenes.Run(4);
		Assert.Equal(GameStateEnum.PLAYING, State);
		Assert.Equal(2000UL, PlatformManager.P2P.RemotePlayers.Keys.Single());
		// With the peer's ID above the local one, the local player is not the server and sends no
		// connect request.
		Assert.False(PlatformManager.P2P.LocalPlayer.IsServer);
		Assert.Empty(PlatformService.ConnectRequests);

		// The lower ID sits left, starts voice, and hears the peer through the remote avatar.
		Player player = Object.FindObjectOfType<Player>();
		Assert.Same(player.LeftCameraSpawpoint, Avatar(Scenes.MyID).transform.parent);
		Assert.Same(player.RightCameraSpawpoint, Avatar(2000).transform.parent);
		Assert.True(Avatar(2000).GetComponent<VoipAudioSourceHiLevel>().Playing);
		Assert.Contains(PlatformService.SentPackets, sent => sent.Item1 == 2000);
		Assert.True(Avatar(2000).ReceivedPackets > 0);

		// Leaving a shared ride also leaves the room, which then reads as room ID 0.
		Press(KeyCode.Escape, 4);
		Assert.Equal(GameStateEnum.MENU, State);
		Assert.Equal(0UL, PlatformService.CurrentRoomID);
	}

	[Fact]
	public void TheHigherIdConnectsSitsRightAndAcceptsTheVoice()
	{
		Load(true, "multi");
		Scenes.AddSecondPlayer(500);
		Scenes.Run(4);
		Assert.Equal(GameStateEnum.PLAYING, State);
		// Against the lower ID 500 the roles swap: the local player is server, requests the
		// connection and sits right.
		Assert.True(PlatformManager.P2P.LocalPlayer.IsServer);
		Assert.Contains(500UL, PlatformService.ConnectRequests);
		Player player = Object.FindObjectOfType<Player>();
		Assert.Same(player.RightCameraSpawpoint, Avatar(Scenes.MyID).transform.parent);
		Assert.True(Avatar(500).GetComponent<VoipAudioSourceHiLevel>().Playing);
	}

	[Fact]
	public void ATimeoutOrAClosedConnectionIsShown()
	{
		Load(true, "multi");
		PlatformService.AddToPool("ALPINE_LIFT", 2000, "silent");
		Scenes.Run(0.5f);
		// The peer state is set directly on the service; each change shows its own message within
		// 0.1 s while the state stays LOADED.
		PlatformService.SetPeerState(2000, PeerConnectionState.Timeout);
		Scenes.Run(0.1f);
		Assert.Equal(Language.Get("PLAYER_TIMEOUT"), MessageText);
		PlatformService.SetPeerState(2000, PeerConnectionState.Closed);
		Scenes.Run(0.1f);
		Assert.Equal(Language.Get("PLAYER_DISCONNECTED"), MessageText);
		Assert.Equal(GameStateEnum.LOADED, State);
	}

	[Fact]
	public void BackWhileWaitingCancelsTheQueueAndTheRideGoesOnAlone()
	{
		Load(true, "multi");
		// Escape while still queued removes the user from the pool, switches to single-player and
		// starts the ride with no avatars.
		Press(KeyCode.Escape, 4);
		Assert.Equal(SimulationType.SINGLEPLAYER, Game.SimulationType);
		Assert.Empty(PlatformService.Pools["ALPINE_LIFT"]);
		Assert.Equal(GameStateEnum.PLAYING, State);
		Assert.Empty(Object.FindObjectsOfType<OvrAvatar>());
	}

	[Fact]
	public void RoomUpdatesAddAPlayerOnceAndIgnoreOtherRooms()
	{
		Load(true, "multi");
		PlatformService.AddToPool("ALPINE_LIFT", 2000, "silent");
		Scenes.Run(0.5f);
		Room room = PlatformService.Rooms[PlatformService.CurrentRoomID];
		// The current room's update may add its peer, while the update for another room ID must
		// not add user 3000; Single proves that 2000 was added exactly once.
		PlatformService.SendRoomUpdate(room);
		Room other = new Room();
		other.ID = room.ID + 1;
		other.UsersOptional = new UserList();
		other.UsersOptional.Add(new User { ID = 3000, OculusID = "stranger" });
		PlatformService.SendRoomUpdate(other);
		Scenes.Run(0.1f);
		Assert.Equal(2000UL, PlatformManager.P2P.RemotePlayers.Keys.Single());
	}
}
