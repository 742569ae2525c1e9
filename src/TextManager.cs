/*
 * Reads the text asset Texts once in Awake and sorts its key=text lines into two dictionaries by
 * section header. Lookups then read either dictionary, and a missing key logs a warning and
 * returns the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, from the data file Resources/Texts: "[Menus]" and "[ObjectObtention]" sections of "key=text" lines.
/// </summary>
[AddComponentMenu("Scripts/GUI/TextManager")]
public class TextManager : MonoBehaviour
{
	private Dictionary<string, string> m_MenusTexts = new Dictionary<string, string>();
	private Dictionary<string, string> m_ObjectObtentionTexts = new Dictionary<string, string>();

	void Awake()
	{
		TextAsset texts = (TextAsset)Resources.Load("Texts", typeof(TextAsset));
		// Lines before any header go to the menus section.
		Dictionary<string, string> section = m_MenusTexts;
		foreach (string rawLine in texts.text.Split('\n'))
		{
			// Trim removes the carriage return that CRLF line ends leave after Split('\n'), so
			// headers compare equal.
			string line = rawLine.Trim();
			// The key is everything before the first '=' and the text everything after it, so
			// a=b=c stores b=c under a; a repeated key keeps its last line.
			if (line == "[Menus]")
				section = m_MenusTexts;
			else if (line == "[ObjectObtention]")
				section = m_ObjectObtentionTexts;
			else if (line.Contains("="))
				section[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
		}
	}

	public string GetMenusText(string key)
	{
		return Get(m_MenusTexts, key);
	}

	public string GetObjectObtentionDesc(string key)
	{
		return Get(m_ObjectObtentionTexts, key);
	}

	private string Get(Dictionary<string, string> section, string key)
	{
		string text;
		if (section.TryGetValue(key, out text))
			return text;
		Debug.LogWarning("No text for " + key);
		return key;
	}
}
