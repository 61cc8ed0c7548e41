/*
 * Holds every LODGroup under GroupToForce at its lowest level from Awake. When the player enters,
 * it forces indexToForce instead, or still the lowest level if indexToForce is above 5.
 */
using UnityEngine;

public class TriggerForceLOD : MonoBehaviour 
{
	LODGroup[] lodGroups;
	public Transform GroupToForce;
	public int indexToForce;

	void Awake()
	{
		lodGroups = GroupToForce.GetComponentsInChildren<LODGroup>();

		foreach(LODGroup group in lodGroups)
		{
			group.ForceLOD(group.GetLODs().Length - 1);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			foreach(LODGroup group in lodGroups)
			{
				if(indexToForce > 5)
				{
					group.ForceLOD(group.GetLODs().Length - 1);
				}
				else
				{
					group.ForceLOD(indexToForce);
				}
			}
		}
	}
}
