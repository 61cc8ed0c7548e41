/*
 * Forces an LOD level on any LODGroup whose collider enters this trigger. An index above 7 or past
 * the group's last level forces its lowest detail level, and a negative index, such as the default
 * -1, hands LOD selection back to Unity.
 */
using UnityEngine;

public class PlayerForceLOD : MonoBehaviour 
{
	public int indexToForce = -1;
	int highestLevel = 7;
	
	void OnTriggerEnter(Collider other)
	{
		LODGroup group = other.gameObject.GetComponent<LODGroup>();
		if(group != null)
		{
			if(indexToForce > this.highestLevel || indexToForce >= group.GetLODs().Length)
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
