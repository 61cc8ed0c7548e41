/*
 * Holds the scenario chosen for loading and finds the scene's ScenarioChooser on first access,
 * then caches it.
 */
using UnityEngine;

public class ScenarioManager : MonoBehaviour
{
	private ScenarioChooser chooser;
	public Scenario CurrentScenarioToLoad;
	public ScenarioChooser Chooser
	{
		get
		{
			if (chooser == null)
			{
				chooser = FindObjectOfType<ScenarioChooser>();
			}
			return chooser;
		}
	}
}
