/*
 * ConnectTo starts a voice link to a user, and the callback registered in Start accepts every
 * incoming voice request.
 */
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class VoipManager : MonoBehaviour
{
	void Start()
	{
		Voip.SetVoipConnectRequestCallback(VoipConnectRequestCallback);
	}

	public void ConnectTo(ulong userID)
	{
		Voip.Start(userID);
	}

	private void VoipConnectRequestCallback(Message<NetworkingPeer> msg)
	{
		Voip.Accept(msg.Data.ID);
	}
}
