/*
 * ActivateImmediate hides Object at Awake and shows it on player entry; DeactivateImmediate hides
 * it on entry. With both set, showing runs last and wins.
 */
using UnityEngine;

public class TriggerObject : MonoBehaviour 
{
	public GameObject Object;
	public bool ActivateImmediate;
	public bool DeactivateImmediate;

	void Awake()
	{
		if(this.ActivateImmediate){
			Object.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider other)
	{	
		if(other.tag == "Player")
		{
			if(this.DeactivateImmediate)
				this.Object.SetActive(false);

			if(this.ActivateImmediate)
				this.Object.SetActive(true);
		}
	}
}
