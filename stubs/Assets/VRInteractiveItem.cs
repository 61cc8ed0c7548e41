// Stand-in for the Unity VR Samples' VRInteractiveItem: an object the gaze raycaster goes over, out of and
// clicks; each call raises its event.
using System;
using UnityEngine;

public class VRInteractiveItem : MonoBehaviour
{
	public event Action OnOver;
	public event Action OnOut;
	public event Action OnClick;

	public void Over()
	{
		if (OnOver != null)
		{
			OnOver();
		}
	}

	public void Out()
	{
		if (OnOut != null)
		{
			OnOut();
		}
	}

	public void Click()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
