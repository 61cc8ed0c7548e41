/*
 * While the player is inside this trigger, turns the object at each end of frame to face lookAt,
 * which is the main camera by default, around the vertical axis only.
 */
using UnityEngine;
using System.Collections;

public class LooktAt : MonoBehaviour 
{
	public Transform lookAt;
	Transform tr;

	Vector3 originalRotation;
	bool isFollowing;

	WaitForEndOfFrame yieldInstruction = new WaitForEndOfFrame();

	void Start () 
	{
		tr = transform;
		originalRotation = tr.eulerAngles;
		
		if(this.lookAt == null)
		{
			this.lookAt = Camera.main.transform;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			this.isFollowing = true;
			StartCoroutine(Follow());
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		this.isFollowing = false;
	}
	
	IEnumerator Follow()
	{
		while(this.isFollowing)
		{
			tr.LookAt(this.lookAt);
			// Keeps only the yaw from LookAt and restores the original pitch and roll.
			originalRotation.y = tr.eulerAngles.y;
			tr.eulerAngles = originalRotation;
			yield return yieldInstruction;
		}
	}
}
