// Replacement for the iTween tween library: Hash and MoveTo, moving over game time and then sending the
// "oncomplete" message. Written from its callers; not the library itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	class Move
	{
		public GameObject target, callbackTarget;
		public Vector3 from, to;
		public float time, elapsed;
		public string oncomplete;
	}

	static readonly List<Move> moves = new List<Move>();

	static iTween() { Engine.Tick += Step; }

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Moves the target to "position" or to "x"/"y"/"z" over "time" seconds, replacing a move already running on it.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		moves.RemoveAll(m => m.target == target);
		var from = target.transform.position;
		var to = args["position"] is Vector3 ? (Vector3)args["position"] : from;
		if (args["x"] != null) to.x = Convert.ToSingle(args["x"]);
		if (args["y"] != null) to.y = Convert.ToSingle(args["y"]);
		if (args["z"] != null) to.z = Convert.ToSingle(args["z"]);
		moves.Add(new Move
		{
			target = target, from = from, to = to,
			time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f,
			oncomplete = args["oncomplete"] as string,
			callbackTarget = args["oncompletetarget"] as GameObject ?? target
		});
	}

	static void Step()
	{
		foreach (var move in moves.ToArray())
		{
			if (move.target == null) { moves.Remove(move); continue; }
			move.elapsed += Time.deltaTime;
			float done = move.time <= 0 ? 1 : Math.Min(1, move.elapsed / move.time);
			move.target.transform.position = move.from + (move.to - move.from) * done;
			if (done < 1) continue;
			moves.Remove(move);
			if (!string.IsNullOrEmpty(move.oncomplete) && move.callbackTarget != null) move.callbackTarget.SendMessage(move.oncomplete);
		}
	}
}
