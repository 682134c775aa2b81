using UnityEngine;

/// <summary>
/// A car on the track. It moves itself only while racing: the player's from the clock and
/// GameController's taps and swipes, an AI car at its own cruising speed. Each frame it hits the
/// obstacles it collides with.
/// </summary>
public class Vehicle : TrackItem
{
	const float ACCELERATION = 1.5f;
	const float DECELERATION = 1f;
	const float AI_MIN_CRUISE = 0.5f;
	const float AI_MAX_CRUISE = 0.8f;
	const float BURNOUT_TIME = 3f;
	const int PICKUPS_PER_BURNOUT = 15;
	const float LANE_CHANGE_TIME = 0.25f;
	const float COLLISION_COOLDOWN = 0.5f;
	const float WHEEL_RADIUS = 0.03f;
	
	public static Vehicle player;
	
	public float topSpeed = 6f;
	public float size = 1f;
	/// <summary>
	/// Exactly 1 smashes through barriers.
	/// </summary>
	public float barrierHitSpeedMultiplier = 0.5f;
	public string idleLoop;
	
	[System.NonSerialized]
	public bool isAI = true;
	[System.NonSerialized]
	public float speed, wheelRot, distanceTraveled, normXOffset, pickupProgress;
	[System.NonSerialized]
	public int changeLane, numPickupsCollected;
	[System.NonSerialized]
	public float lastBurnoutTime = float.NegativeInfinity, lastCollisionTime = float.NegativeInfinity;
	[System.NonSerialized]
	public bool onBurnoutActivate, onBurnoutDeactivate;
	
	float cruiseSpeed;
	float laneChangeTime;
	bool wasBurnout;
	
	void Awake()
	{
		cruiseSpeed = topSpeed * Random.Range(AI_MIN_CRUISE, AI_MAX_CRUISE);
	}
	
	void Update()
	{
		// Each holds for the one frame on which a burnout starts or ends.
		onBurnoutActivate = burnout > 0f && !wasBurnout;
		onBurnoutDeactivate = burnout <= 0f && wasBurnout;
		wasBurnout = burnout > 0f;
		
		if (GameController.Instance.stage != EStage.RACING)
		{
			return;
		}
		
		int dir = (GameController.Instance.swipe != 0 ? GameController.Instance.swipe : GameController.Instance.tap);
		if (isHuman && dir != 0 && IsThereALaneToMoveInto(dir))
		{
			ChangeLane(dir, LANE_CHANGE_TIME);
		}
		
		// The player drives while the clock has time and coasts to exactly 0 once it is out.
		float targetSpeed = (isAI ? cruiseSpeed : (GameController.Instance.timeRemaining > 0f ? topSpeed : 0f));
		speed = Mathf.MoveTowards(speed, targetSpeed, (speed > targetSpeed ? DECELERATION : ACCELERATION) * Time.deltaTime);
		
		if (changeLane != 0)
		{
			normXOffset = Mathf.MoveTowards(normXOffset, 0f, Time.deltaTime / laneChangeTime);
			if (normXOffset == 0f)
			{
				changeLane = 0;
			}
		}
		Move(speed * Time.deltaTime);
		
		foreach (TrackItem item in TrackManager.Instance.items)
		{
			Obstacle obstacle = item as Obstacle;
			if (obstacle != null && IsCollidingWith(obstacle))
			{
				obstacle.Hit(this);
			}
		}
	}
	
	public bool isHuman
	{
		get
		{
			return !isAI;
		}
	}
	
	public float speed_banded
	{
		get
		{
			return speed;
		}
		set
		{
			speed = Mathf.Max(value, 0f);
		}
	}
	
	/// <summary>
	/// 1 as a burnout starts, falling to 0 over BURNOUT_TIME.
	/// </summary>
	public float burnout
	{
		get
		{
			return Mathf.Clamp01(1f - (Time.time - lastBurnoutTime) / BURNOUT_TIME);
		}
	}
	
	/// <summary>
	/// Negative during the cool-down after a collision.
	/// </summary>
	public float timeSinceLastCollision
	{
		get
		{
			return Time.time - lastCollisionTime - COLLISION_COOLDOWN;
		}
	}
	
	/// <summary>
	/// Places the vehicle at the start of a segment; a null track keeps its own.
	/// </summary>
	public void SetPos(int nodeIndex, Track track)
	{
		SetPos(nodeIndex, 0f, track);
	}
	
	protected override void UpdatePos()
	{
		base.UpdatePos();
		// The track's right is its forward turned a quarter turn clockwise.
		Vector3 forward = transform.forward;
		transform.position = transform.position + new Vector3(forward.z, 0f, -forward.x) * normXOffset * TrackManager.LANE_WIDTH;
	}
	
	public void Move(float dist)
	{
		track.IncSegDist(ref normSegProgress, ref nodeIndex, dist);
		wheelRot += dist / WHEEL_RADIUS * Mathf.Rad2Deg;
		distanceTraveled += dist;
		UpdatePos();
	}
	
	public void Boost(bool playSound, float amount)
	{
		speed += amount;
		if (playSound)
		{
			AudioFacade.Instance.PlaySound("boost", transform);
		}
	}
	
	/// <summary>
	/// Every PICKUPS_PER_BURNOUT pickups fill the bar, which starts a burnout and empties.
	/// </summary>
	public void PickupCollected()
	{
		numPickupsCollected++;
		pickupProgress = (float)(numPickupsCollected % PICKUPS_PER_BURNOUT) / PICKUPS_PER_BURNOUT;
		if (pickupProgress == 0f)
		{
			lastBurnoutTime = Time.time;
		}
	}
	
	int lane
	{
		get
		{
			return System.Array.IndexOf(TrackManager.Instance.tracks, track);
		}
	}
	
	public bool IsThereALaneToMoveInto(int dir)
	{
		return lane + dir >= 0 && lane + dir < TrackManager.Instance.tracks.Length;
	}
	
	/// <summary>
	/// Moves into the next lane in dir; normXOffset starts at -dir, so the car is still where it
	/// was, and eases to 0 over time.
	/// </summary>
	public void ChangeLane(int dir, float time)
	{
		track = TrackManager.Instance.tracks[lane + dir];
		normXOffset = -dir;
		changeLane = dir;
		laneChangeTime = time;
	}
	
	/// <summary>
	/// Swerves to a side that has a lane, either one when both have.
	/// </summary>
	public void ChangeLane_AI(float time)
	{
		int dir = (Random.value < 0.5f ? -1 : 1);
		ChangeLane(IsThereALaneToMoveInto(dir) ? dir : -dir, time);
	}
	
	public bool IsCollidingWith(TrackItem item)
	{
		return item.track == track && MathHelper.DistanceSquared(item.transform.position, transform.position) < item.collisionRadiusSquared;
	}
	
	public void HitBarrier()
	{
		speed *= barrierHitSpeedMultiplier;
	}
	
	/// <summary>
	/// Shakes the HUD's speedo when it is the player's.
	/// </summary>
	public void Impact()
	{
		if (isHuman)
		{
			HUD.Instance.ShakeSpeedo();
		}
	}
}
