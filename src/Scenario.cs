/*
 * Describes one purchasable ride scenario through inspector data and loads its AssetBundle from
 * the Android package's streaming assets. LoadBundle fetches the bundle with WWW and then either
 * loads SceneName or unloads the bundle again. On error it shows a message and returns the game to
 * the menu. In both cases it registers itself as the scenario to load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using ZenFulcrum.Track;

public class Scenario : MonoBehaviour
{
	public string Name;
	public string Description;
	public string SKU;
	public string Price;
	public bool Free = false;
	public bool Allowed = false;
	public bool Soon = false;
	public Vector3 LaunchDate;
	public string DownloadUrl;
	public string SceneName = "FinalScene";
	public float FileSize;
	public string MD5Hash;
	public string QualitySettingsName;
	public string ServerName;
	public int Version = 1;

	public TrackCart Cart;
	public GameObject CartPrefab;
	public Cubemap Preview360;
	public AudioClip PreviewClip;
	/// <summary>
	/// OnSale is hidden from the inspector; ScenarioChooser reads it to decide whether the subtitle
	/// blinks.
	/// </summary>
	[HideInInspector]
	public bool OnSale;

	public float RenderScale = 1;
	private AssetBundle CurrentAssetBundle;
	private bool Downloading = false;

	/// <summary>
	/// Always reports false; this property performs no hash check.
	/// </summary>
	public bool IncorrectMD5Hash
	{
		get
		{
			return false;
		}
	}

	// Use this for initialization
	void Start()
	{
        Downloading = false;
	}

	public IEnumerator UnloadBundle(bool unloadScene = false)
	{
		Debug.Log("Unload Scene and Bundle");
		// Unload(true) also destroys the objects that were loaded from the bundle.
		if (CurrentAssetBundle)
		{
			CurrentAssetBundle.Unload(true);
		}
		yield return null;
	}

	public IEnumerator LoadBundle(bool startScene)
	{
		DownloadUrl = DownloadUrl.Trim();
		string path = Path.Combine("file:///" + Application.streamingAssetsPath + "/Bundles/Android", DownloadUrl);
		// The jar:file URL points into the APK's assets folder, where Android keeps streaming
		// assets, and is joined with the trimmed bundle file name.
		path = "jar:file://" + Application.dataPath + "!/assets/Bundles/Android/" + DownloadUrl;
		Downloading = true;
		WWW www = new WWW(path);
		yield return www;
		Downloading = false;
		CurrentAssetBundle = www.assetBundle;
		if (!string.IsNullOrEmpty(www.error))
		{
			if (IController<GameController>.Instance.MessageBoxManager)
			{
				IController<GameController>.Instance.MessageBoxManager.ShowMessageBox("MESSAGE_CONNECT_INTERNET_02");
			}
			IController<GameController>.Instance.ChangeState(GameStateEnum.MENU);
		}
		else
		{
			if (startScene)
			{
				yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneName);
			}
			else
			{
				yield return StartCoroutine(UnloadBundle());
			}
		}
		www.Dispose();
		// Runs after success and after failure alike, so the manager points at this scenario once
		// the coroutine ends.
		IController<GameController>.Instance.ScenarioManager.CurrentScenarioToLoad = this;
	}

	private static string CalculateMD5(MD5 md5Hash, string filename)
	{
		using (var stream = File.OpenRead(filename))
		{
			var hash = md5Hash.ComputeHash(stream);
			// Formats the digest as lowercase hex without dashes, so bytes 0xAB 0x01 give "ab01".
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
		}
	}

	// Verify a file's hash against a given hash.
	private static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
	{
		// Hash the input.
		string hashOfInput = CalculateMD5(md5Hash, input);

		// Create a StringComparer an compare the hashes.
		StringComparer comparer = StringComparer.OrdinalIgnoreCase;

		// The ordinal ignore-case comparison accepts an expected hash written in upper or lower
		// case.
		if (0 == comparer.Compare(hashOfInput, hash))
		{
			return true;
		}
		return false;
	}
}
