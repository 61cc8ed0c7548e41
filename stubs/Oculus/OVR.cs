// Stand-in for the Oculus Utilities for Unity (OVRInput, OVRManager) and the Oculus Avatar SDK (OvrAvatar,
// ovrAvatarCapabilities, OvrAvatarPacket): buttons pressed by the host's part, and an avatar that records its pose.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class OVRInput
{
	public enum Button { One, Two, Three, Four, Start, Back, DpadUp, DpadDown, DpadLeft, DpadRight }

	static readonly Dictionary<Button, int> downFrame = new Dictionary<Button, int>();

	// The button goes down in the next frame and up in the frame after it.
	public static void Press(Button button)
	{
		downFrame[button] = Time.frameCount + 1;
	}

	/// <summary>
	/// Press is the only way a button goes down here, and GetDown and GetUp answer from the frame
	/// Press recorded, unlike OVRInput, which reads the controllers.
	/// </summary>
	public static bool GetDown(Button button)
	{
		int frame;
		return downFrame.TryGetValue(button, out frame) && frame == Time.frameCount;
	}

	public static bool GetUp(Button button)
	{
		int frame;
		return downFrame.TryGetValue(button, out frame) && frame + 1 == Time.frameCount;
	}
}

public static class OVRManager
{
	public static int cpuLevel;
	public static int gpuLevel;
	public static int ConfirmQuitRequests;

	/// <summary>
	/// Only counts and logs the request, where OVRManager shows the platform's confirm-quit dialog.
	/// </summary>
	public static void PlatformUIConfirmQuit()
	{
		ConfirmQuitRequests++;
		Debug.Log("OVRManager: the platform asks the user to confirm quitting.");
	}
}

[Flags]
public enum ovrAvatarCapabilities
{
	Body = 1,
	Hands = 2,
	Base = 4,
	Voice = 8,
	All = Body | Hands | Base | Voice
}

// The avatar's pose at a time.
public class OvrAvatarPacket
{
	public float time;
	public Vector3 position;
	public Quaternion rotation;

	public byte[] ToBytes()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		foreach (float f in new[] { time, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w })
		{
			w.Write(f);
		}
		return stream.ToArray();
	}

	public static OvrAvatarPacket FromBytes(byte[] bytes)
	{
		BinaryReader r = new BinaryReader(new MemoryStream(bytes));
		OvrAvatarPacket packet = new OvrAvatarPacket();
		packet.time = r.ReadSingle();
		packet.position = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		packet.rotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		return packet;
	}
}

public class OvrAvatar : MonoBehaviour
{
	public class PacketEventArgs : EventArgs
	{
		public readonly OvrAvatarPacket Packet;

		public PacketEventArgs(OvrAvatarPacket packet)
		{
			Packet = packet;
		}
	}

	public ulong oculusUserID;
	public bool ShowFirstPerson;
	public bool ShowThirdPerson;
	public bool RecordPackets;
	public bool CombineMeshes;
	public ovrAvatarCapabilities Capabilities;
	public EventHandler<PacketEventArgs> PacketRecorded;
	public int ReceivedPackets;

	const float packetInterval = 0.1f;
	float sinceLastPacket = packetInterval;

	void Update()
	{
		if (!RecordPackets)
		{
			return;
		}
		sinceLastPacket += Time.deltaTime;
		if (sinceLastPacket >= packetInterval)
		{
			sinceLastPacket -= packetInterval;
			OvrAvatarPacket packet = new OvrAvatarPacket { time = Time.time, position = transform.position, rotation = transform.rotation };
			if (PacketRecorded != null)
			{
				PacketRecorded(this, new PacketEventArgs(packet));
			}
		}
	}

	// A peer's packet drives this (remote) avatar.
	public void QueuePacket(OvrAvatarPacket packet)
	{
		transform.position = packet.position;
		transform.rotation = packet.rotation;
		ReceivedPackets++;
	}
}
