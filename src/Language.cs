using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, read from the key=value resource Resources/Language.txt; an unknown key is its own text.
/// </summary>
public static class Language
{
	private static Dictionary<string, string> Texts;

	public static string Get(string key)
	{
		if (Texts == null)
		{
			Texts = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>("Language");
			foreach (string line in asset.text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
				{
					Texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
				}
			}
		}
		string text;
		return Texts.TryGetValue(key, out text) ? text : key;
	}
}
