/*
 * Caches the renderers under RenderTransform that are enabled at Init. On player entry, it turns
 * them all on if ActivateImmediate is set, and off otherwise. ActivateImmediate also hides them at
 * Init, so they appear when the player arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TriggerRenderer : MonoBehaviour 
{
	public Transform RenderTransform;
	public bool ActivateImmediate;
	public bool DeactivateImmediate;

	/// <summary>
	/// Static, so every trigger pointing at the same transform shares the list captured by the
	/// first Init. Later Init calls would otherwise find those renderers already disabled and cache
	/// none.
	/// </summary>
	static public Dictionary<int, Renderer[]> listOfRenderList = new Dictionary<int, Renderer[]>(); 

	void Start()
	{
		Init();
	}

	public void Init()
	{
		if (this.RenderTransform)
		{
			var id = this.RenderTransform.GetInstanceID();
			if(!listOfRenderList.ContainsKey(id))
			{
				Renderer[] allRenders = this.RenderTransform.GetComponentsInChildren<Renderer>();
				// Counts first so that the array is sized exactly.
				int count = 0;

				foreach(var ren in allRenders)
				{
					if(ren.enabled)
						count++;
				}

				int index = 0;
				Renderer[] renders = new Renderer[count];

				foreach(var ren in allRenders)
				{
					if(ren.enabled)
					{
						renders[index++] = ren;
						if(ActivateImmediate)
						{
							ren.enabled = false;
						}
					}
				}

				listOfRenderList.Add(id, renders);
			}
			else
			{
				if(ActivateImmediate)
				{
					foreach(var ren in listOfRenderList[id])
					{
						ren.enabled = false;
					}
				}
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(this.RenderTransform && other.CompareTag("Player"))
		{
			StartCoroutine(UpdateSlowly(this.RenderTransform.GetInstanceID()));
		}
	}

	IEnumerator UpdateSlowly(int id)
	{
		if(listOfRenderList[id] != null)
		{
			if(ActivateImmediate)
			{
				foreach(var ren in listOfRenderList[id])
				{
					ren.enabled = true;
				}
			}
			else
			{
				foreach(var ren in listOfRenderList[id])
				{
					ren.enabled = false;
				}
			}
		}

		yield return null;
	}
}
