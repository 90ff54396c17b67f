using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads a fresh scene as the example builds it, with clean PlayerPrefs, and drives it through the example's commands.</summary>
public abstract class SceneTest : IDisposable
{
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter output = new StringWriter();

	protected SceneTest() { Console.SetOut(output); }

	public void Dispose()
	{
		Engine.Quit();
		Console.SetOut(console);
	}

	/// <summary>Loads the scene with these PlayerPrefs lines (key=value) and returns the screen.</summary>
	protected string Load(params string[] prefs)
	{
		string file = null;
		if (prefs.Length > 0) File.WriteAllLines(file = Path.GetTempFileName(), prefs);
		Host.Load(1, file);
		return Host.Shown();
	}

	/// <summary>Runs the commands and returns the screen after the last.</summary>
	protected static string Do(params string[] commands)
	{
		string screen = null;
		foreach (var command in commands) screen = Host.Do(command);
		return screen;
	}

	/// <summary>Play, the tutorial tapped through, then the commands.</summary>
	protected static string Race(params string[] commands)
	{
		return Do(new[] { "click Play", "tap", "tap", "tap" }.Concat(commands).ToArray());
	}

	/// <summary>Steers off the road into the water and waits for the menu.</summary>
	protected static string Fall() { return Do("hold A 1.5", "wait 0.5"); }

	protected static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	protected static GameObject Car() { return GameObject.Find("Buggy(Clone)") ?? GameObject.Find("Truck(Clone)"); }
}
