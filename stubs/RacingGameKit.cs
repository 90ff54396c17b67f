// Stand-in for the RacingGameKit car kit: plain components, with a race manager that spawns its racers and
// an AI that drives the car's Rigidbody toward the nearest waypoint ahead. Not the kit itself.
using System.Collections.Generic;
using UnityEngine;

namespace RacingGameKit
{
	/// <summary>When it starts it instantiates each racer at its own position.</summary>
	public class Race_Manager : MonoBehaviour
	{
		public List<GameObject> AIRacerPrefab = new List<GameObject>();

		void Start()
		{
			foreach (var racer in AIRacerPrefab) Instantiate(racer, racer.transform.position, Quaternion.identity);
		}
	}

	public class WayPointItem : MonoBehaviour { }
	public class FinishPointItem : MonoBehaviour { }

	public class Race_Camera : MonoBehaviour
	{
		public enum Race_Camera_Style { First_Person, Stationary }
		public Race_Camera_Style cameraStyle;
	}
}

namespace RacingGameKit.RGKCar
{
	public class RGKCar_Wheel : MonoBehaviour { }
	public class RGKCar_Engine : MonoBehaviour { }

	public class RGKCar_CarAudioAdvanced : MonoBehaviour
	{
		public void ForceStopAudio() { Debug.Log("Engine audio stopped"); }
	}
}

namespace RacingGameKit.Racers
{
	/// <summary>While it and the car's engine are enabled, drives the car at a set speed toward the nearest waypoint ahead.</summary>
	public class RGK_Racer_Pro_AI : MonoBehaviour
	{
		public float speed = 50f;

		void FixedUpdate()
		{
			var engine = GetComponent<RGKCar.RGKCar_Engine>();
			if (engine != null && !engine.enabled) return;
			var position = transform.position;
			WayPointItem target = null;
			foreach (WayPointItem waypoint in FindObjectsOfType(typeof(WayPointItem)))
				if (waypoint.transform.position.z > position.z && (target == null || waypoint.transform.position.z < target.transform.position.z))
					target = waypoint;
			if (target == null) return;
			var direction = target.transform.position - position;
			direction = new Vector3(direction.x, 0, direction.z).normalized * speed;
			rigidbody.velocity = new Vector3(direction.x, rigidbody.velocity.y, direction.z);
		}

		/// <summary>Puts the car on the given point, standing, at rest.</summary>
		public void RecoverCar(Transform point)
		{
			transform.position = point.position;
			transform.rotation = Quaternion.identity;
			rigidbody.velocity = Vector3.zero;
		}
	}
}
