// Stand-in for the Facebook SDK (a sign-in service and its Graph API): no network. Login signs in a local
// user; the Graph calls the game makes are answered on a later frame from scores kept here, as the
// server's data. Not the SDK.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST }
}

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Error;
	public string Text;
	public Texture2D Texture;
}

public static class FB
{
	static readonly Dictionary<string, KeyValuePair<string, int>> scores = new Dictionary<string, KeyValuePair<string, int>>();

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string AppId { get { return "100200300"; } }

	public static void Init(InitDelegate onInitComplete)
	{
		Application.quitting -= LogOut;
		Application.quitting += LogOut;
		onInitComplete();
	}

	static void LogOut() { IsLoggedIn = false; UserId = null; scores.Clear(); }

	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = true;
		UserId = "1000";
		Debug.Log("Facebook: logged in as Player (" + scope + ")");
		Engine.Later(() => callback(new FBResult { Text = "{}" }));
	}

	/// <summary>The server's data: a player's score.</summary>
	public static void StoreScore(string id, string name, int score) { scores[id] = new KeyValuePair<string, int>(name, score); }

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		var result = new FBResult();
		if (method == Facebook.HttpMethod.POST && query == "me/scores" && IsLoggedIn)
		{
			StoreScore(UserId, "Player", int.Parse(formData["score"]));
			Debug.Log("Facebook: posted score " + formData["score"]);
			result.Text = "true";
		}
		else if (method == Facebook.HttpMethod.GET && query == "/" + AppId + "/scores")
			result.Text = JsonSerializer.Serialize(new { data = scores.OrderByDescending(s => s.Value.Value).Select(s => new { score = s.Value.Value, user = new { id = s.Key, name = s.Value.Key } }) });
		else if (method == Facebook.HttpMethod.GET && query.Contains("/picture"))
			result.Texture = new Texture2D();
		else
			result.Error = "Unsupported request " + method + " " + query;
		Engine.Later(() => { if (callback != null) callback(result); });
	}
}
