/*
 * Turns a table and key into display text. Each table's CSV is loaded from Resources on first use
 * and cached per language; Japanese is used when no LocalizationService exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads one CSV table per LocCSV from Resources/Localization/(language)/ as "key,text" rows; a key
/// that is missing gives the key itself.
/// </summary>
public static class LocalizationHelper
{
	static LocalizationService.Language loadedLanguage;
	static Dictionary<LocCSV, Dictionary<string, string>> tables = new Dictionary<LocCSV, Dictionary<string, string>>();

	static LocalizationService.Language currentLanguage
	{
		get { return LocalizationService.instance != null ? LocalizationService.instance.currentLanguage : LocalizationService.Language.Japanese; }
	}

	public static string GetTextByKey(LocCSV table, string key)
	{
		// A language switch empties the cache on the next lookup, so every table is reloaded in
		// the new language.
		if (loadedLanguage != currentLanguage)
		{
			tables.Clear();
			loadedLanguage = currentLanguage;
		}

		Dictionary<string, string> rows;
		if (!tables.TryGetValue(table, out rows))
		{
			rows = Load(table);
			tables[table] = rows;
		}

		string text;
		return rows.TryGetValue(key, out text) ? text : key;
	}

	static Dictionary<string, string> Load(LocCSV table)
	{
		var rows = new Dictionary<string, string>();
		var csv = Resources.Load<TextAsset>("Localization/" + loadedLanguage.ToString() + "/" + table.ToString());
		if (csv == null) return rows;

		foreach (var line in csv.text.Split('\n'))
		{
			int comma = line.IndexOf(',');
			// Lines without a comma, or starting with one, are skipped. Only the first comma
			// splits, so "a,b,c" gives key a and text "b,c". A later duplicate key wins.
			if (comma <= 0) continue;
			rows[line.Substring(0, comma)] = line.Substring(comma + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
		return rows;
	}
}
