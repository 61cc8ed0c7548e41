/*
 * Destroys the whole game object of any collider that enters this trigger.
 */
using UnityEngine;

public class TriggerEndPoint : MonoBehaviour
{
	private readonly WaitForFixedUpdate fixedWait = new WaitForFixedUpdate();

	void OnTriggerEnter(Collider other)
	{
		Destroy(other.gameObject);
	}
}
