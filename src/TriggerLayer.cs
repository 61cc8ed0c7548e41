/*
 * On player entry, clears LayersToRemove from the main camera's culling mask and then adds
 * LayersToAdd, so a layer listed in both ends up visible.
 */
using UnityEngine;

public class TriggerLayer : MonoBehaviour 
{
	public LayerMask LayersToRemove;
	public LayerMask LayersToAdd;

	Camera cam;

	void Awake()
	{
		this.cam = Camera.main;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") && this.cam)
		{
			this.cam.cullingMask &= ~this.LayersToRemove;
			this.cam.cullingMask |= this.LayersToAdd;
		}
	}
}
