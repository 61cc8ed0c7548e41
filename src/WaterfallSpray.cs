/*
 * On player entry, resets lensEffect's t to 0 and sets its rundown flag.
 */
using UnityEngine;

public class WaterfallSpray : MonoBehaviour
{
	public AQUAS_LensEffects lensEffect;
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") && this.lensEffect)
		{
			this.lensEffect.t = 0;
			this.lensEffect.rundown = true;
		}
	}
}
