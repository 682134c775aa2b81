/*
 * Runs one race round as a stage machine in Update. INTRO waits for a downward drag. PULLBACK
 * turns that drag into how far the player's vehicle is drawn back and, on release, into a launch
 * boost. RACING reads taps and swipes and counts down until time is out and the player has
 * stopped. RESULTS only keeps the crowd sound up. The countdown is derived from
 * timeRemainingStartTime against Time.time and is pushed forward by AddTime. Each frame also
 * resolves contacts between vehicle pairs and animates two shared materials.
 */
using UnityEngine;
using System;

public class GameController : MonoBehaviour {

    /// <summary>
    /// timeTopup starts at this value, and each AddTime lowers it by CHECKPOINT_TOPUP_DECREMENT
    /// down to MIN_TIME_TOPUP, so default top-ups run 20, 19, 18 and so on down to 5 seconds.
    /// </summary>
    public const float CHECKPOINT_TOPUP_INIT		= 20f;
    public const float INIT_TIME                    = 20f;
    public const float CHECKPOINT_TOPUP_DECREMENT	= 1f;
    public const float MIN_TIME_TOPUP				= 5f;
    public const float WARNING_TIME					= 5f;
    public const float ACTIVE_AREA_RADIUS			= 5f;
    /// <summary>
    /// This is the square of ACTIVE_AREA_RADIUS (5 × 5), so IsInActiveArea can compare squared
    /// distances without taking a square root.
    /// </summary>
    public const float ACTIVE_AREA_RADIUS_SQUARED	= 25f;
    public const float PULLBACK_TIME				= 3.2f;
    public const float MUSIC_VOL					= 0.6f;
    public const float MAX_PULLBACK_DISTANCE		= 0.8f;
    /// <summary>
    /// This is added to the pullback line length, so the line keeps this length even at zero
    /// pullback.
    /// </summary>
    public const float NOSE_TO_WHEEL				= 0.047f;
    public const float BARRIER_FLASH_FREQ			= 1f;
    public const float TAP_RADIUS					= 10f;
    /// <summary>
    /// At zero, any non-zero normXOffset counts as offset in CheckVehicleCollision.
    /// </summary>
    public const float X_OFFSET_THRESHOLD			= 0f;
    public const float ASD = 0f;

    /// <summary>
    /// Start sets this, and Update reads timeRemaining through it.
    /// </summary>
    public static GameController Instance = null;

    public PullbackLine pullbackLine;
    public Material barrierLightMat;
    public Material speedBoostMat;

    [NonSerialized]
    public EStage stage;
    [NonSerialized]
    public AudioSource crowdCheer;

    /// <summary>
    /// Being static, this keeps its value beyond any one GameController instance.
    /// </summary>
    private static int currPlayerVehicleIndex = 0;
    private float timeRemainingStartTime;
    private float startTime;
    private bool _paused = false;
    private AudioSource engineIdleSound;
    private float timeTopup = CHECKPOINT_TOPUP_INIT;
    /// <summary>
    /// It starts at -1 so the first frame's whole-second check always sees a change.
    /// </summary>
    private int prevSeconds = -1;
    private float targetCheerVol;

    [NonSerialized]
    public int checkpointsReached;

    /// <summary>
    /// A y of negative infinity marks that no press is being tracked, so the INTRO drag test cannot
    /// pass.
    /// </summary>
    private Vector3 pullbackStartMousePos = Vector3.up * float.NegativeInfinity;
    /// <summary>
    /// Dragging down by half the screen height gives full pullback.
    /// </summary>
    private float MAX_MOUSE_PULLBACK = Screen.height * 0.5f;

    [NonSerialized]
    public float normPullback;
    private float normPullbackVel;

    [NonSerialized]
    public float initBoostTime;

    private EVehicle[] vehicles = new EVehicle[3] {EVehicle.F1, EVehicle.Buggy, EVehicle.Truck};

    public bool onSecond;
    [NonSerialized]
    public int swipe;

    [NonSerialized]
    public int tap;

    private Vector3 tapPos;
    private bool wasTapValid;
    private float INACTIVE_TOP_BORDER;
    private float NORM_MIN_DRAG_Y_DIST;
    private Color barrierFlashCol = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// The player vehicle is spawned from PlayerData.playerVehicle, marked non-AI, handed to the
    /// camera and placed on tracks[2] before the camera snaps to it.
    /// </summary>
    void Start() {

        GameController.Instance = this;

        startTime = Time.time;

        INACTIVE_TOP_BORDER = Screen.height * 0.1f;

        NORM_MIN_DRAG_Y_DIST = Screen.height * 0.01f;

        Vehicle.player = GameResourceManager.Get<Vehicle>(PlayerData.playerVehicle);

        Vehicle.player.isAI = false;
        
        VehicleCam.Instance.target = Vehicle.player;

        TrackManager.Instance.AddTrackItem(Vehicle.player, 0f, TrackManager.Instance.tracks[2], false);

        VehicleCam.Instance.SnapToTarget();

        engineIdleSound = AudioFacade.Instance.PlaySound(Vehicle.player.idleLoop, Vehicle.player.transform, 1f, 0f, true, 1f);
        // The crowd loop starts silent, and Update fades it toward targetCheerVol.
        crowdCheer = AudioFacade.Instance.PlaySound("crowd_cheering", null, 0f, 0f, true, 1f);

        TrackManager.Instance.AddTrackItems();

        // A value of -1 asks Unity for the platform's default frame rate.
        Application.targetFrameRate = -1;

        pullbackLine.visible = false;
        // The line sits at the player's x and y but at the first checkpoint's z.
        pullbackLine.transform.position = Vector3.right * Vehicle.player.transform.position.x 
			+ Vector3.up * Vehicle.player.transform.position.y
            + Vector3.forward * Checkpoint.checkpoints[0].transform.position.z;

    }

    void Update() {

        // Gestures are reported for one frame only, because both values are cleared at the top of
        // every Update.
        tap = 0;
        swipe = 0;
        switch (stage) {
        case EStage.INTRO:
            targetCheerVol = 1f;
            if (Input.GetMouseButtonDown(0)) {
                // The start y is clamped below the top band: on a 1000-pixel screen the band is
                // 100 pixels, so a press at y 980 is stored as 900.
                pullbackStartMousePos = new Vector3(Input.mousePosition.x, Mathf.Min(Input.mousePosition.y, Screen.height - INACTIVE_TOP_BORDER), Input.mousePosition.z);
            }
            if (Input.GetMouseButtonUp(0)) {
                pullbackStartMousePos = Vector3.up * float.NegativeInfinity;
            }

            // Screen y grows upward, so a downward drag makes this positive. The threshold is 1%
            // of screen height, which is 10 pixels on a 1000-pixel screen.
            if (pullbackStartMousePos.y - Input.mousePosition.y > NORM_MIN_DRAG_Y_DIST) {
                stage = EStage.PULLBACK;
                VehicleCam.Instance.camType = ECamType.PULLBACK;
            }
            break;
        case EStage.PULLBACK:
            targetCheerVol = 0f;
			// Drag distance is normalized by half the screen height, clamped to 0..1, eased by
			// pullbackFunction and smoothed over about 0.1 s. On a 1000-pixel screen a 250-pixel
			// drag gives 0.5, which eases to about 0.707.
			normPullback = Mathf.SmoothDamp(normPullback, pullbackFunction(Mathf.Clamp01((pullbackStartMousePos.y - Input.mousePosition.y) / MAX_MOUSE_PULLBACK )), ref normPullbackVel, 0.1f);
            
            pullbackLine.visible = true;
            pullbackLine.lineLength = normPullback * MAX_PULLBACK_DISTANCE + NOSE_TO_WHEEL;

            // The vehicle is reset to the start and moved back every frame, so its position
            // follows normPullback instead of adding up.
            Vehicle.player.wheelRot = 0;
            Vehicle.player.SetPos(0, null);
            Vehicle.player.Move(-normPullback * MAX_PULLBACK_DISTANCE);
            if (!Input.GetMouseButton(0)) {
                // Distance starts negative by the pullback amount, so the counted distance reaches
                // zero back at the start point. The boost scales with pullback, so full pullback
                // asks for topSpeed.
                Vehicle.player.distanceTraveled = -normPullback * MAX_PULLBACK_DISTANCE;
                Vehicle.player.Boost(true, Vehicle.player.topSpeed * normPullback);

                // The countdown starts with INIT_TIME seconds, and timeRemaining only counts once
                // stage is RACING.
                timeRemainingStartTime = Time.time + INIT_TIME;
                stage = EStage.RACING;
                engineIdleSound.Stop();
                AudioFacade.Instance.StartMusic("IngameLoop1", 0f, true, MUSIC_VOL);
                pullbackLine.visible = false;
                VehicleCam.Instance.camType = ECamType.BEHIND;

                // HUD times the steering tutorial from this value.
                initBoostTime = Time.time;
            }
            break;
        case EStage.RACING:
            // A press released within TAP_RADIUS taps the half of the screen it is on; a sideways
            // drag past TAP_RADIUS swipes. Presses in the top band are ignored.
            if (Input.GetMouseButtonDown(0)) {
                tapPos = Input.mousePosition;
                wasTapValid = tapPos.y < Screen.height - INACTIVE_TOP_BORDER;
            }
            if (wasTapValid && Mathf.Abs(Input.mousePosition.x - tapPos.x) > TAP_RADIUS) {
                // Sign gives +1 for a rightward drag and -1 for a leftward one. Clearing
                // wasTapValid allows only one gesture per press.
                swipe = (int)Mathf.Sign(Input.mousePosition.x - tapPos.x);
                wasTapValid = false;
            } else if (wasTapValid && Input.GetMouseButtonUp(0)) {
                // Horizontal movement past TAP_RADIUS is caught as a swipe first, so a release
                // farther than TAP_RADIUS here comes from mostly vertical movement and gives 0.
                tap = (Vector3.Distance(Input.mousePosition, tapPos) <= TAP_RADIUS ? (tapPos.x < Screen.width * 0.5f ? -1 : 1) : 0);
                wasTapValid = false;
            }

            if (Vehicle.player.onBurnoutActivate) {
                AudioFacade.Instance.SetMusicVol(0.0f, 0f, 0.5f);
            }

            if (Vehicle.player.onBurnoutDeactivate) {
                AudioFacade.Instance.SetMusicVol(1.0f, 0.5f, 0f);
            }

            if (timeRemaining == 0.0f) {
                AudioFacade.Instance.SetMusicVol(0.0f, 0f, 0f);
            }

            // The round ends only once time is out and the player has fully stopped, so a vehicle
            // still coasting keeps adding distance.
            if (timeRemaining <= 0f && Vehicle.player.speed == 0) {
                stage = EStage.RESULTS;
                // The lock state is read before RecordDistance so that an unlock caused by this
                // run's distance can be detected.
                bool truckWasLocked = !PlayerData.isTruckUnlocked;
                PlayerData.RecordDistance(Vehicle.player.distanceTraveled, PlayerData.playerVehicle);
                if (truckWasLocked && PlayerData.isTruckUnlocked) MainScreen.combiJustUnlocked = true;
                VehicleCam.Instance.camType = ECamType.CIRCLE;
                AudioFacade.Instance.StartMusic("IngameLoop1", 1f, true, MUSIC_VOL);
                Facades<FlowFacade>.Instance.FollowLink("Results");
            }
            break;
        case EStage.RESULTS:
            targetCheerVol = 1f;
            break;
        }



        // While right Alt and right Ctrl are held: Q and E step backward or forward through
        // vehicles and restart, Escape leaves to the front end, and Z ends the timer and stops the
        // player.
        if (Input.GetKey(KeyCode.RightAlt) && Input.GetKey(KeyCode.RightControl)) {
            if (Input.GetKeyDown(KeyCode.Q)) {
                currPlayerVehicleIndex = MathHelper.Wrap(currPlayerVehicleIndex - 1, 0, vehicles.Length);
                PlayerData.playerVehicle = vehicles[currPlayerVehicleIndex];
                Quit(true);
            }
            if (Input.GetKeyDown(KeyCode.E)) {
                currPlayerVehicleIndex = MathHelper.Wrap(currPlayerVehicleIndex + 1, 0, vehicles.Length);
                PlayerData.playerVehicle = vehicles[currPlayerVehicleIndex];
                Quit(true);
            }
            if (Input.GetKeyDown(KeyCode.Escape)) {
                Quit();
            }
            if (Input.GetKeyDown(KeyCode.Z)) {
                // Setting the start time to now makes timeRemaining 0 at once.
                timeRemainingStartTime = Time.time;
                Vehicle.player.lastBurnoutTime = float.NegativeInfinity;
                Vehicle.player.speed = 0f;
            }
        }

        // This is true in frames where the rounded-up seconds change. Going from 5.01 to 4.99
        // changes 6 to 5, and since the time is below 6 and falling, beep3 plays; reaching 0 plays
        // BarrierHit instead. Time added by AddTime raises the count, so it fails timeRemaining <
        // prevSeconds and stays silent.
        onSecond = Mathf.CeilToInt(timeRemaining) != prevSeconds;
        if (onSecond) {
            if (timeRemaining < 6f) {
                if (timeRemaining < prevSeconds) {
                    if (timeRemaining == 0.0f) {
                        AudioFacade.Instance.PlaySound("BarrierHit");
                    } else {
                        AudioFacade.Instance.PlaySound("beep3");
                    }
                }
            }
        }
        prevSeconds = Mathf.CeilToInt(Instance.timeRemaining);

        if (crowdCheer.volume != targetCheerVol) {
            // The volume moves one unit per second toward the target, so a fade from 0 to 1 takes
            // about a second.
            crowdCheer.volume = Mathf.Clamp01(crowdCheer.volume + Mathf.Sign(targetCheerVol - crowdCheer.volume) * Time.deltaTime);
        }

				
		
		// Each unordered pair of vehicles is checked once.
		for (int i = 0; i < TrackManager.Instance.vehicles.Count; i++)
		{
			for (int j = i + 1; j < TrackManager.Instance.vehicles.Count; j++)
			{
				CheckVehicleCollision(TrackManager.Instance.vehicles[i], TrackManager.Instance.vehicles[j]);
			}
		}

		// Alpha swings between 0 and 0.8 once per second.
		barrierFlashCol.a = ( 1f + Mathf.Sin(Time.time * Mathf.PI * 2f * BARRIER_FLASH_FREQ) ) * 0.4f;
		barrierLightMat.SetColor("_TintColor",  barrierFlashCol);
        // The horizontal offset steps through 0, 0.25, 0.5 and 0.75, advancing ten times a second;
        // TAP_RADIUS supplies the rate here.
        speedBoostMat.mainTextureOffset = Vector2.right * Mathf.FloorToInt((Time.time * TAP_RADIUS) % 4) / 4 + Vector2.up * Mathf.FloorToInt((Time.time) % 1);
    }

    /// <summary>
    /// This is a sine ease-out: 0 maps to 0, 1 maps to 1, and 0.5 maps to about 0.707.
    /// </summary>
    private float pullbackFunction(float t)
    {
        return Mathf.Sin(Mathf.PI * 0.5f * t);
    }

    /// <summary>
    /// Passing no time uses the current timeTopup. If the timer has run out, it restarts from now
    /// so added seconds are not spent on time already past. The top-up shrinks on every call, even
    /// when a time is passed in.
    /// </summary>
    public void AddTime(float time = -1) {
        if (time == -1) time = timeTopup;
        if (timeRemaining == 0) {
            timeRemainingStartTime = Time.time;
        }
        timeRemainingStartTime += time;

        timeTopup = Mathf.Max(timeTopup - CHECKPOINT_TOPUP_DECREMENT, MIN_TIME_TOPUP);
    }

    public float timeRemaining {
        get {
            // This relies on stage order in EStage, so earlier stages report no time.
            if (stage < EStage.RACING) return 0;
            return Mathf.Max(timeRemainingStartTime - Time.time, 0);
        }
    }

    public bool IsInActiveArea(Vector3 pos) {
        // True within ACTIVE_AREA_RADIUS of the player and where the camera's DistanceInFront is
        // above -1.
        return MathHelper.DistanceSquared(pos, Vehicle.player.transform.position) < ACTIVE_AREA_RADIUS_SQUARED
            && VehicleCam.Instance.DistanceInFront(pos) > -1f;
    }

    public float runningTime {
        get {
            return Time.time - startTime;
        }
    }

    public bool paused {
        get {
            return _paused;
        }
        set {
            // Unchanged values return early. A timeScale of 0 freezes Time.time, which also
            // freezes timeRemaining and runningTime while paused.
            if (value == paused) return;
            _paused = value;
            if (HUD.Instance) HUD.Instance.paused = value;

            Time.timeScale = (value ? 0 : 1);

            if (value) AudioFacade.Instance.SetMusicVol(0.5f, 0f, 0.5f);
            else AudioFacade.Instance.SetMusicVol(1f, 0.5f, 0f);
        }
    }

    public void Quit(bool restart = false) {
        // Unpausing first puts timeScale back to 1 before the round is left.
        paused = false;
        AudioFacade.Instance.StopMusic();
        crowdCheer.Stop();

        if (restart) {
            Facades<FlowFacade>.Instance.FollowLink("Restart");
        } else {
            Application.LoadLevel("Main");
            Facades<FlowFacade>.Instance.FollowLink("FrontEnd");
        }
    }

    public float normTimeRemaining {
        get {
            // This is the fraction of INIT_TIME left; top-ups can take it past 1, so 30 s gives
            // 1.5.
            return timeRemaining / INIT_TIME;
        }
    }

	/// <summary>
	/// Rules apply in this order. An AI vehicle about to rear-end another changes lane early. A
	/// vehicle in burnout knocks the other aside. An offset vehicle pushes a same-size or smaller
	/// centred vehicle sideways, or stops it if it is AI with nowhere to go. Otherwise the rear
	/// vehicle is set behind the front one and slowed.
	/// </summary>
	private void CheckVehicleCollision(Vehicle vehicle1, Vehicle vehicle2)
	{
		// The check is skipped when either vehicle has a negative timeSinceLastCollision, when
		// they are on different tracks, or when both are off-centre.
		if (vehicle1.timeSinceLastCollision < 0 || vehicle2.timeSinceLastCollision < 0 || vehicle1.track != vehicle2.track
			 || Mathf.Abs(vehicle1.normXOffset) > X_OFFSET_THRESHOLD && Mathf.Abs(vehicle2.normXOffset) > X_OFFSET_THRESHOLD)
		{
			return;
		}
		float dist = Vector3.Distance(vehicle1.transform.position, vehicle2.transform.position);
		// This is positive when vehicle1 lies ahead along vehicle2's facing, which makes vehicle1
		// the front vehicle.
		float dot = Vector3.Dot(vehicle2.transform.forward, vehicle1.transform.position - vehicle2.transform.position);

		Vehicle frontVehicle = (dot > 0 ? vehicle1 : vehicle2);
		Vehicle rearVehicle = (frontVehicle == vehicle1 ? vehicle2 : vehicle1);


		// An AI rear vehicle between one and two contact distances away, closing by more than 0.5
		// speed per unit of gap, steers out early. For example, a gap of 0.3 and a speed
		// difference of 0.2 give 0.67, so it calls ChangeLane_AI(0.9).
		if (rearVehicle.isAI && 
			MathHelper.IsInClosedRange(dist, 0.198f, 0.39600003f) &&
			(rearVehicle.speed_banded - frontVehicle.speed_banded) / dist > 0.5f)
		{
			rearVehicle.ChangeLane_AI(dist * 3f);
			return;
		}

		// 0.198 is the contact distance.
		if (dist > 0.198f) return;

		// When both vehicles are in burnout, vehicle1 counts as the burnout vehicle.
		Vehicle burnoutVehicle = (vehicle1.burnout > 0 ? vehicle1 : (vehicle2.burnout > 0 ? vehicle2 : null));

		if (burnoutVehicle)
		{
            Vehicle otherVehicle = (burnoutVehicle == vehicle1 ? vehicle2 : vehicle1);
			otherVehicle.ChangeLane_AI(0.5f);
			otherVehicle.lastCollisionTime = Time.time;
			return;
		}

		Vehicle offsetVehicle = (Mathf.Abs(vehicle1.normXOffset) > X_OFFSET_THRESHOLD
			? vehicle1
			: (Mathf.Abs(vehicle2.normXOffset) > X_OFFSET_THRESHOLD ? vehicle2 : null));

		Vehicle noffsetVehicle = (offsetVehicle == vehicle1 ? vehicle2 : vehicle1);

		// If offsetVehicle is null, noffsetVehicle is vehicle1 and this block is skipped.
		if (offsetVehicle && offsetVehicle.size >= noffsetVehicle.size)
		{

			// The vehicle is pushed away from the offset vehicle's side, so a positive offset
			// moves it toward -1.
			if (noffsetVehicle.IsThereALaneToMoveInto(offsetVehicle.normXOffset > 0 ? -1 : 1))
			{
				noffsetVehicle.ChangeLane(offsetVehicle.normXOffset > 0 ? -1 : 1, 1f);
				noffsetVehicle.lastCollisionTime = Time.time;
				return;
			}
			else
			{
				// A player vehicle with no free lane falls through to the rear-end response.
				if (noffsetVehicle.isAI)
				{
					noffsetVehicle.speed_banded = 0f;
					noffsetVehicle.lastCollisionTime = Time.time;
					return;
				}
			}
		}

		// The rear vehicle is placed at the front vehicle's spot, set back by the contact
		// distance, and kept at least 0.2 slower than the front vehicle.
		rearVehicle.SetPos(frontVehicle.nodeIndex, frontVehicle.normSegProgress);
		rearVehicle.Move(-0.198f);
        rearVehicle.speed_banded = Mathf.Min(rearVehicle.speed_banded, frontVehicle.speed_banded - 0.2f);
		rearVehicle.Impact();
		rearVehicle.lastCollisionTime = Time.time;


	}
}
