using UnityEngine;
using System.Collections.Generic;
using RacingGameKit;

public class DriveManager : Singleton<DriveManager>
{
	[SerializeField]
	private Race_Manager raceManager;
	
	[SerializeField]
	private WayPointItem waypoint2;
	
	[SerializeField]
	private WayPointItem waypoint1;
	
	[SerializeField]
	private FinishPointItem finishPoint;
	
	// The camera object
	public Camera camera;
	
	// Spawn point of hte player
	public Transform spawnpoint;
	
	// reference to the car object
	private GameObject car;

	// Keep a initial position and rotation
	private Vector3 carInitialPosition;
	private Quaternion carInitialRotation;
	
	[SerializeField]
	private float timeToResetOnStuck;
	private float currentStuckTime;
	[SerializeField]
	private float stuckSpeed = 5f;
	
	// Debug to show the cube
	public bool isDebug;
	private GameObject debugCube;
	
	[SerializeField]
	private GameObject redVeePrefab;
	
	private int message;

	[SerializeField]
	private float turnSpeed;

	[SerializeField]
	private LayerMask layerTrack;
	
	private GameObject debugOrigin;
	private GameObject debugDirection;

	private List<RacingGameKit.RGKCar.RGKCar_Wheel> wheels;

    private RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced carAudio;

    void Start()
	{
        // hide mouse cursor
		Screen.showCursor = false;
        
		//////////////////////////////
		//// Set camera to first //// 
		camera.GetComponent<Race_Camera>().cameraStyle = Race_Camera.Race_Camera_Style.First_Person;
	
        Singleton<MenuScreen>.Instance.Show();

        if (isDebug)
        {
            debugCube = (GameObject)Instantiate(redVeePrefab);
            debugCube.transform.position = waypoint2.transform.position;
        }

		// The stuck timer starts from zero; the car itself is found later in Update.
		currentStuckTime = 0f;
        
	}
		
	void Update()
	{
		// Initialize the variables
		if (car == null)
		{
			// Unity appends "(Clone)" to instantiated objects; the car is searched for by that
			// name every frame until it exists, and its pose at discovery is kept.
			car = GameObject.Find(raceManager.AIRacerPrefab[0].name + "(Clone)");
			if (car != null)
			{
				carInitialPosition = car.transform.position;
				carInitialRotation = car.transform.rotation;
                carAudio = car.GetComponent<RacingGameKit.RGKCar.RGKCar_CarAudioAdvanced>();   
			}
		}
		else
		{
            if (carAudio != null)
            {
                // Exact comparisons: engine audio is toggled only at SFX volume exactly 1 or 0,
                // and any other value leaves it as it is.
                if (AudioController.GetCategoryVolume("SFX") == 1f && !carAudio.enabled)
                    carAudio.enabled = true;
                else if (AudioController.GetCategoryVolume("SFX") == 0f && carAudio.enabled)
                {
                    carAudio.enabled = false;
                    carAudio.ForceStopAudio();
                }
            }

			CameraControl();
            StuckResolver();

            // The IsOpen check makes this fire once per fall rather than reopening the menu every
            // frame.
            if (car.transform.position.y < -3f && !Singleton<MenuScreen>.Instance.IsOpen)
            {
                Singleton<MenuScreen>.Instance.Show();
                // Disable the stiefering and forward force
                EnableCarMovement(false);                
            }

            if (isDebug)
            {
                // In debug the finish point is kept 300 units beyond the steering target along z.
                finishPoint.transform.position = new Vector3(waypoint2.transform.position.x, waypoint2.transform.position.y, waypoint2.transform.position.z + 300);
            }
			
			//////////////////////
			/// DEBUG
			UpdateDebugCubePosition();

			#region DEBUG_CAMERA_TYPE
			// debug string. Comment if fdont wanna use
			if(Input.GetKeyDown(KeyCode.Return))
			{
				if(camera.GetComponent<Race_Camera>().cameraStyle == Race_Camera.Race_Camera_Style.First_Person )
					camera.GetComponent<Race_Camera>().cameraStyle = Race_Camera.Race_Camera_Style.Stationary;
				else
					camera.GetComponent<Race_Camera>().cameraStyle = Race_Camera.Race_Camera_Style.First_Person;
			}
			#endregion
			////////////////
		}
	}
	
	void FixedUpdate()
	{
		// Steering runs in FixedUpdate, so Time.deltaTime there is the fixed step.
		MouseControl();
	}
	
	private void UpdateDebugCubePosition()
	{
		if(car != null && debugCube != null)
		{
			Vector3 debugPosition = car.transform.position;
			debugPosition.z = debugPosition.z + 15;
			debugPosition.x = waypoint2.transform.position.x;
			
			// The ray starts 5 above and reaches 20 down, so track from 5 above to 15 below the
			// point is found; otherwise y stays at car height.
			Ray debugRay = new Ray(debugPosition + Vector3.up * 5, Vector3.down);
			RaycastHit debugHit;
			
			if (Physics.Raycast(debugRay, out debugHit, 20f, layerTrack))
			{
				debugPosition.y = debugHit.point.y;
			}
			
			debugCube.transform.position = debugPosition;
		}
	}
	
	/// <summary>
	/// Resolves the issue where the car is getting stuck (by bumping the wall obstacle or somethingelse)
	/// </summary>
	private void StuckResolver()
	{
		
		if (car != null)
		{
			// has already died. don't need to recover if is below platform
			if (car.transform.position.y < -2)
				return;

			// Any faster frame resets the timer, so recovery needs timeToResetOnStuck seconds of
			// continuous slow movement.
			if ( Mathf.Abs(car.rigidbody.velocity.magnitude) <= stuckSpeed)
			{
				currentStuckTime += Time.deltaTime;
				if (currentStuckTime >= timeToResetOnStuck)
				{
					currentStuckTime = 0;
					RecoverCar();
				}
			}
			else
			{
				currentStuckTime = 0;
			}
		}
	}
	
	/// <summary>
	/// Handles the car camera, so that it gets the car position
	/// </summary>
	private void CameraControl()
	{
		if (camera.GetComponent<Race_Camera>().cameraStyle == Race_Camera.Race_Camera_Style.First_Person)
		{
			// Only the first-person style is positioned here; other styles are left to
			// Race_Camera.
			CameraPositioning();
		}
	}

	private void CameraPositioning()
	{
		Vector3 cameraPosition = car.transform.position;
		cameraPosition.z = cameraPosition.z + 10;
		cameraPosition.y = cameraPosition.y + 10;
		// x is pinned to 21, the same lane centre used when recentring the waypoint.
		cameraPosition.x = 21;

		camera.transform.position = cameraPosition;
	}
	
	/// <summary>
	/// Controls the mouse on the new waypoint
	/// </summary>
	private void MouseControl()
	{
		if (car != null)
		{
			Vector3 waypointPosition = car.transform.position;
			// With the menu open the target is placed 15 above the car instead of 15 ahead.
			if (Singleton<MenuScreen>.Instance.IsOpen)
            {
				waypointPosition.y += 15;
            }
            else
            {
                waypointPosition.z += 15;
            }
			// x starts from the waypoint's current x, so steering adds up: with turnSpeed 50 and a
			// 0.02 s step it moves 1 unit per step, 50 per second.
			waypointPosition.x = waypoint2.transform.position.x;
           
			// move the waypoint to the left or right on the A and D keys
			if (Input.GetKey(KeyCode.A))
			{
				waypointPosition.x = waypoint2.transform.position.x - turnSpeed * Time.deltaTime;
			}
			else if (Input.GetKey(KeyCode.D))
			{
				waypointPosition.x = waypoint2.transform.position.x + turnSpeed * Time.deltaTime;
			}
			if (Input.GetMouseButton(0))
			{
				// Touch overrides keys: a press left of the centre column steers left, right of it
				// steers right. Screen.width / 2 is integer division, so 1080 gives 540.
				if (Input.mousePosition.x < Screen.width / 2 || Input.GetKey(KeyCode.A))
				{
					waypointPosition.x = waypoint2.transform.position.x - turnSpeed * Time.deltaTime;
				}
				else if (Input.mousePosition.x > Screen.width / 2 || Input.GetKey(KeyCode.D))
				{
					waypointPosition.x = waypoint2.transform.position.x + turnSpeed * Time.deltaTime;
				}
			}

			// Now the Y of the waypoint
			Ray ray = new Ray(waypointPosition + Vector3.up * 5, Vector3.down);
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit, 20f, layerTrack))
			{
				waypointPosition.y = hit.point.y;
			}
			
			// finally apply it to waypoint position
			waypoint2.transform.position = waypointPosition;
		}
	}

	private void LandscapeTouchControl()
	{
	}
	
	/// <summary>
	/// After the car is destroyed, Update finds the new clone by name once the old reference
	/// compares equal to null.
	/// </summary>
	public void Respawn()
	{
		// Reset the score
		GetComponent<Score>().ResetScore();
		
		if (car != null)
		{
			Destroy(car.gameObject);
		}
		
		// Enable the manager
		raceManager.gameObject.SetActive(true);

		// now apply the waypoint X axis to the middle
		waypoint2.transform.position = new Vector3(21, waypoint2.transform.position.y, waypoint2.transform.position.z);
		// Applies the recentred x and snaps the waypoint height at once instead of waiting for the
		// next fixed step.
		MouseControl();
	}
	
	private void RecoverCar()
	{
		if (car != null)
		{

			// The respawn transform is fetched once per car and reused for later recoveries.
			if (car.GetComponent<CarRespawner>().carRespawnPosition == null)
			{
				car.GetComponent<CarRespawner>().carRespawnPosition = Singleton<RoadTileManager>.Instance.GetRespawnTransform();
			}

			car.GetComponent<RacingGameKit.Racers.RGK_Racer_Pro_AI>().RecoverCar(car.GetComponent<CarRespawner>().carRespawnPosition);
			// Turns steering, engine and wheels back on, which the fall handler may have turned
			// off.
			EnableCarMovement(true);
		}

		// now apply the waypoint X axis to the middle
		waypoint2.transform.position = new Vector3(21, waypoint2.transform.position.y, waypoint2.transform.position.z);
		MouseControl();
	}
	
	private void EnableCarMovement(bool enable)
	{
        if (car != null)
        {
            car.GetComponent<RacingGameKit.Racers.RGK_Racer_Pro_AI>().enabled = enable;
            car.GetComponent<RacingGameKit.RGKCar.RGKCar_Engine>().enabled = enable;

            // Wheels are collected from the car in hand, which changes with every race.
            wheels = new List<RacingGameKit.RGKCar.RGKCar_Wheel>(car.GetComponentsInChildren<RacingGameKit.RGKCar.RGKCar_Wheel>());

            foreach (RacingGameKit.RGKCar.RGKCar_Wheel wheel in wheels)
            {
                if (wheel != null)
                {
                    wheel.enabled = enable;
                }
            }
        }
	}
	
	public Race_Manager RaceManager
	{
		get { return raceManager; }
		set { raceManager = value; }
	}
}
