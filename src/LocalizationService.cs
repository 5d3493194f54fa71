using System;
using System.Collections;
using UnityEngine;
using AssetBundles;

/// <summary>
/// Keeps the display language and loads the long texts (terms and the like) of that language from
/// the text bundle.
/// </summary>
public class LocalizationService : SingletonBehaviour<LocalizationService>
{
	public enum Language
	{
		Japanese,
		English,
	}

	public Language currentLanguage = Language.Japanese;

	public IEnumerator LoadLangageTextBundle(string assetName, Action<string> loadedText)
	{
		while (!AssetBundleManager.IsInitialized())
		{
			yield return null;
		}

		var request = AssetBundleManager.LoadAssetAsync("text/" + currentLanguage.ToString().ToLower(), assetName, typeof(TextAsset));
		if (request == null)
		{
			loadedText(null);
			yield break;
		}
		yield return StartCoroutine(request);

		var text = request.GetAsset<TextAsset>();
		loadedText(text != null ? text.text : null);
	}
}
