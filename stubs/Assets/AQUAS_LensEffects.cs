// Stand-in for the AQUAS water asset's lens effect (AQUAS_LensEffects), a renderer effect: only its run-down
// timer is kept (t advances while rundown, which ends after runDownTime seconds).
using UnityEngine;

public class AQUAS_LensEffects : MonoBehaviour
{
	public float t;
	public bool rundown;
	public float runDownTime = 3f;

	void Update()
	{
		if (rundown)
		{
			t += Time.deltaTime;
			if (t > runDownTime)
			{
				rundown = false;
			}
		}
	}
}
