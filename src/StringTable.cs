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
		// Escaped "\n" sequences become real line breaks before parsing.
		text = text.Replace("\\n", "\n");
		strTable = new JSONObject(text);
		for (int i = 0; i < strTable.keys.Count; i++)
		{
			string text2 = strTable.keys[i] as string;
			JSONObject field = strTable.GetField(text2);
			strTable.SetField(text2, field);
		}
	}

	public static void LoadLanguage(string language)
	{
		currentLanguage = language;
		if (language == PT_BR)
		{
			table = (TextAsset)Resources.Load(PT_BR);
		}
		else if (language == OTHER)
		{
			// ES_MX holds the same path as OTHER, so asking for ES_MX also loads here; any other
			// language keeps the previously loaded table.
			table = (TextAsset)Resources.Load(OTHER);
		}
		SetupLanguageTable();
	}

	public static void ReplaceTexts()
	{
		Object[] array = Object.FindObjectsOfType(typeof(tk2dTextMesh));
		for (int i = 0; i < array.Length; i++)
		{
			tk2dTextMesh tk2dTextMesh = (tk2dTextMesh)array[i];
			// Only names starting with "_dyn_" are localized; Replace strips every "_dyn_", so
			// "_dyn_title" reads key "title".
			if (tk2dTextMesh.name.IndexOf("_dyn_") == 0)
			{
				tk2dTextMesh.text = GetText(tk2dTextMesh.name.Replace("_dyn_", string.Empty));
				tk2dTextMesh.Commit();
			}
		}
	}

	public static void ReplaceTextInChild(GameObject parent)
	{
		tk2dTextMesh[] componentsInChildren = parent.GetComponentsInChildren<tk2dTextMesh>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (componentsInChildren[i].name.IndexOf("_dyn_") == 0)
			{
				componentsInChildren[i].text = GetText(componentsInChildren[i].name.Replace("_dyn_", string.Empty));
				componentsInChildren[i].Commit();
			}
		}
	}

	public static string GetText(string textId)
	{
		// A missing key, such as "title", shows "#title".
		string str = (!strTable.HasField(textId)) ? ("#" + textId) : strTable.GetField(textId).str;
		return str;
	}
}
