/*
 * Spawns avatars for this user and the first remote player at two camera spawn points on the
 * scene's Player, then starts voice chat. ShowAvatars compares the two user IDs to pick sides, so
 * that each machine sees the lower-ID user on the left. ShowLocalAvatar and ShowRemoteAvatar each
 * create and configure one avatar, and ChangeAvatarPosition places both the same way. The local
 * avatar records packets and hands them to the P2P manager. The remote one carries the peer's
 * voice playback.
 */
using UnityEngine;

public class AvatarManager : MonoBehaviour
{
	private Player Player;

	public void ShowAvatars()
	{
		// With no peer there is nothing to show, so it returns before the Player lookup and before
		// any avatar is created.
		if (PlatformManager.Instance.P2PManager.RemotePlayers.Count == 0)
		{
			return;
		}

		Player = FindObjectOfType<Player>();

		Transform meCameraPosition, thatCameraPosition;
		RemotePlayer remotePlayer = PlatformManager.Instance.P2PManager.GetFirstRemotePlayer();
		// Example: on the machine with MyID 5 and peer 9, the local avatar goes left and the
		// remote one right. On the machine with MyID 9, the local avatar goes right and the remote
		// one left, so both machines agree that user 5 is on the left.
		if (PlatformManager.MyID < remotePlayer.ID)
		{
			meCameraPosition = Player.LeftCameraSpawpoint;
			thatCameraPosition = Player.RightCameraSpawpoint;
		}
		else
		{
			meCameraPosition = Player.RightCameraSpawpoint;
			thatCameraPosition = Player.LeftCameraSpawpoint;
		}

		ShowLocalAvatar(meCameraPosition);
		ShowRemoteAvatar(thatCameraPosition, remotePlayer);

		// Only the lower-ID side calls ConnectTo, so the pair makes a single voice connection
		// request instead of two.
		if (PlatformManager.MyID < remotePlayer.ID)
		{
			PlatformManager.Instance.VoipManager.ConnectTo(remotePlayer.ID);
		}
	}

	private void ShowLocalAvatar(Transform spawnPoint)
	{
		GameObject localAvatar = Instantiate(PlatformManager.Instance.PrefabLocalAvatar);
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar = localAvatar.GetComponent<OvrAvatar>();
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar.Capabilities = ovrAvatarCapabilities.All;
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar.oculusUserID = PlatformManager.MyID;
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar.ShowFirstPerson = true;
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar.ShowThirdPerson = false;
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar.RecordPackets = true;
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar.CombineMeshes = true;
		// Each recorded pose packet from the local avatar is passed to the P2P manager's handler.
		// The remote avatar sets RecordPackets to false and subscribes nothing.
		PlatformManager.Instance.P2PManager.LocalPlayer.OvrAvatar.PacketRecorded += PlatformManager.Instance.P2PManager.OnLocalAvatarPacketRecorded;

		// The camera is parented to the spawn point at zero offset, so the first-person view
		// starts exactly at the chosen side.
		Player.MainCamera.transform.parent = spawnPoint;
		Player.MainCamera.transform.localPosition = Vector3.zero;
		Player.MainCamera.transform.localRotation = Quaternion.identity;
		ChangeAvatarPosition(localAvatar, spawnPoint);
	}

	private void ShowRemoteAvatar(Transform spawnPoint, RemotePlayer remotePlayer)
	{
		GameObject remoteAvatar = Instantiate(PlatformManager.Instance.PrefabRemoteAvatar);
		remotePlayer.OvrAvatar = remoteAvatar.GetComponent<OvrAvatar>();
		remotePlayer.OvrAvatar.Capabilities = ovrAvatarCapabilities.All;
		remotePlayer.OvrAvatar.oculusUserID = remotePlayer.ID;
		remotePlayer.OvrAvatar.ShowFirstPerson = false;
		remotePlayer.OvrAvatar.ShowThirdPerson = true;
		remotePlayer.OvrAvatar.RecordPackets = false;
		remotePlayer.OvrAvatar.CombineMeshes = true;
		// Playback of the peer's voice is attached to that peer's avatar object, keyed by the
		// peer's user ID.
		Oculus.Platform.VoipAudioSourceHiLevel voipSource = remotePlayer.OvrAvatar.gameObject.AddComponent<Oculus.Platform.VoipAudioSourceHiLevel>();
		voipSource.senderID = remotePlayer.ID; // The Oculus User ID of the peer you're connected with

		ChangeAvatarPosition(remoteAvatar, spawnPoint);
	}

	private void ChangeAvatarPosition(GameObject avatar, Transform spawnPoint)
	{
		avatar.transform.parent = spawnPoint;
		// The avatar sits below the spawn point by the height offset plus 0.2 and 0.1 forward. For
		// example, a GearVR_YOffset of 1.5 gives a local position of (0, -1.7, 0.1).
		avatar.transform.localPosition = new Vector3(0, -(Player.GearVR_YOffset + 0.2f), 0.1f);
		avatar.transform.localRotation = Quaternion.identity;
	}
}
