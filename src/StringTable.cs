/*
 * Loads a JSON string table for a language from a Resources text asset and writes its strings into
 * tk2d text meshes whose names start with "_dyn_". LoadLanguage picks the asset and rebuilds the
 * shared table, so it must run before ReplaceTexts, ReplaceTextInChild or GetText.
 */
using UnityEngine;

public static class StringTable
{
	private static JSONObject strTable = new JSONObject();

	private static TextAsset table = new TextAsset();

	public static string PT_BR = "_local/pt_br";

	public static string ES_MX = "_local/es_mx";

	public static string OTHER = "_local/es_mx";

	public static string currentLanguage;

	public static void SetupLanguageTable()
	{
		string text = table.text;
		// Turns each two-character backslash-n sequence into a real newline before parsing.
		text = text.Replace("\\n", "\n");
		strTable = new JSONObject(text);
		for (int i = 0; i < strTable.keys.Count; i++)
		{
			string key = strTable.keys[i];
			JSONObject field = strTable.GetField(key);
			strTable.SetField(key, field);
		}
	}

	public static void LoadLanguage(string language)
	{
		currentLanguage = language;
		// An unmatched language keeps and reparses the previous asset; ES_MX shares OTHER's path.
		if (language == PT_BR)
		{
			table = (TextAsset)Resources.Load(PT_BR);
		}
		else if (language == OTHER)
		{
			table = (TextAsset)Resources.Load(OTHER);
		}
		SetupLanguageTable();
	}

	public static void ReplaceTexts()
	{
		Object[] textMeshes = Object.FindObjectsOfType(typeof(tk2dTextMesh));
		for (int i = 0; i < textMeshes.Length; i++)
		{
			tk2dTextMesh textMesh = (tk2dTextMesh)textMeshes[i];
			if (textMesh.name.IndexOf("_dyn_") == 0)
			{
				// Replace strips every "_dyn_", so "_dyn_title" looks up "title".
				textMesh.text = GetText(textMesh.name.Replace("_dyn_", string.Empty));
				textMesh.Commit();
			}
		}
	}

	public static void ReplaceTextInChild(GameObject parent)
	{
		tk2dTextMesh[] textMeshes = parent.GetComponentsInChildren<tk2dTextMesh>();
		for (int i = 0; i < textMeshes.Length; i++)
		{
			if (textMeshes[i].name.IndexOf("_dyn_") == 0)
			{
				textMeshes[i].text = GetText(textMeshes[i].name.Replace("_dyn_", string.Empty));
				textMeshes[i].Commit();
			}
		}
	}

	public static string GetText(string textId)
	{
		// A missing id returns "#" plus the id, such as "#title".
		return strTable.HasField(textId) ? strTable.GetField(textId).str : "#" + textId;
	}
}
