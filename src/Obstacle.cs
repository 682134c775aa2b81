/*
 * A track item that acts as a barrier, a boost pad or a row of five pickups, with the type
 * property toggling the matching child objects. Hit reacts according to type and flags the
 * obstacle for respawn. Update then waits until the obstacle is outside the active area before
 * Respawn moves it onto a random track near the same spot with a new random type. If that spot is
 * inside the active area, it stays hidden until it leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class Obstacle : TrackItem
{
	public const float COLLISION_RADIUS = 0.09900001f;
	/// <summary>
	/// This is COLLISION_RADIUS squared (0.099² ≈ 0.0098), and Pickup reuses it.
	/// </summary>
	public const float COLLISION_RADIUS_SQUARED = 0.009801001f;
	public const float PICKUP_RUN_LENGTH = 1.3499999f;
	
	public Transform barrier;
	public Transform boost;
	
	Transform pickupsContainer;
	List<Vehicle> vehiclesHit = new List<Vehicle>();
	
	Pickup[] pickups = new Pickup[5];
	
	bool whenOutOfView_Respawn;
	bool _visible = true;
	bool whenOutOfView_Show;
	
	EObstacle _type;
	
	Renderer[] renderers;
	
	void Awake()
	{
		// setup pickups
		pickupsContainer = new GameObject("Pickups").transform;
		pickupsContainer.parent = transform;
		pickupsContainer.localPosition = Vector3.zero;
		pickupsContainer.localEulerAngles = Vector3.zero;
		for (int i = 0; i < pickups.Length; i++)
		{
			// Parenting the pickups to the container lets the type setter hide all five at once.
			pickups[i] = GameResourceManager.Get<Pickup>("Pickup", pickupsContainer, true);
			pickups[i].parentTIO = this;
			pickups[i].index = i;
		}
		
		renderers = GetComponentsInChildren<Renderer>();
		
		collisionRadiusSquared = COLLISION_RADIUS_SQUARED;
	}
	
	protected virtual void Update()
	{
		if (!GameController.Instance.IsInActiveArea(transform.position))
		{
			if (whenOutOfView_Respawn)
			{
				whenOutOfView_Respawn = false;
				Respawn();
			}
			else if (whenOutOfView_Show)
			{
				whenOutOfView_Show = false;
				visible = true;
			}
		}
	}
	
	public EObstacle type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
			barrier.gameObject.SetActive(value == EObstacle.Barrier);
			boost.gameObject.SetActive(value == EObstacle.Boost);
			pickupsContainer.gameObject.SetActive(value == EObstacle.Pickups);
		}
	}
	
	void Respawn()
	{
		// Read before the track is replaced, so the new node is chosen near the old position.
		Vector3 prevPos = track.nodes[nodeIndex];
		track = MathHelper.Choose<Track>(TrackManager.Instance.tracks);
		
		nodeIndex = track.GetClosestNodeIndex(prevPos);
		if (normSegProgress > 0.5f)
		{
			// Past mid-segment, the index steps back one node and wraps, so a closest node of 0
			// becomes the last node, and normSegProgress is kept.
			nodeIndex = MathHelper.Wrap(nodeIndex - 1, 0, track.nodes.Length);
		}
		SetPos(nodeIndex, normSegProgress, track, true);
		
		foreach (Pickup pickup in pickups)
		{
			pickup.collected = false;
		}
		barrier.GetComponent<Tweener>().Reset();
		type = TrackManager.Instance.randomObstacle;
		vehiclesHit.Clear();
		
		// Hidden rather than popping into view, and Update shows it once it is out of the active
		// area.
		if (GameController.Instance.IsInActiveArea(transform.position))
		{
			visible = false;
			whenOutOfView_Show = true;
		}
		else
		{
			visible = true;
		}
	}
	
	public void Hit(Vehicle vehicle)
	{
		if (!visible)
		{
			return;
		}
		
		switch (type)
		{
		case EObstacle.Barrier:
			// Only the first vehicle to reach a barrier affects it. Vehicles that hit it later are
			// just recorded.
			if (vehiclesHit.Count == 0)
			{
				if (GameController.Instance.IsInActiveArea(transform.position))
				{
					// A multiplier of exactly 1 or an active burnout smashes the barrier at the
					// vehicle's speed. Otherwise the vehicle takes HitBarrier and the barrier tips
					// over.
					if ((vehicle.barrierHitSpeedMultiplier == 1.0f) || vehicle.burnout > 0.0f)
					{
						Smash(vehicle.speed);
					}
					else
					{
						vehicle.HitBarrier();
						KnockOver();
					}
				}
		
				vehicle.Impact();
			}
			break;
		case EObstacle.Boost:
			// Each vehicle is boosted at most once, and not during a burnout.
			if (!vehiclesHit.Contains(vehicle) && vehicle.burnout <= 0.0f)
			{
				vehicle.Boost(vehicle.isHuman, 0.5f);
			}
			break;
		}
		
		// This runs for every type, including Pickups, so any hit schedules a respawn.
		vehiclesHit.Add(vehicle);
		whenOutOfView_Respawn = true;
	}
	
	void Smash(float speed)
	{
		Smasher.Smash
		(
			source: GameResourceManager.Get("BarrierBits", transform, false),
			velocity: (transform.forward * speed * 0.5f + Vector3.up),
			randomForceMultiplierMin: 0.5f,
			randomTorqueMultiplier: 1.0f,
			playSound: true
		);
		
		barrier.gameObject.SetActive(false);
		
		// The integer Random.Range excludes its maximum, so it picks BarrierSmash1 to
		// BarrierSmash3.
		AudioFacade.Instance.PlaySound("BarrierSmash" + Random.Range(1,4), transform);
	}
	
	void KnockOver()
	{
		barrier.GetComponent<Tweener>().Go();
	}
	
	public override void SetPos(int nodeIndex, float normSegProgress, Track track = null, bool moveAwayFromOthers = false)
	{
		base.SetPos(nodeIndex, normSegProgress, track, moveAwayFromOthers);
		
		for (int i = 0; i < pickups.Length; i++)
		{
			float dnormSegProgress = this.normSegProgress;
			int dnodeIndex = this.nodeIndex;
			// This spreads the five pickups evenly along the track: with 1.35 run length the
			// offsets are -0.675, -0.3375, 0, 0.3375 and 0.675.
			this.track.IncSegDist(ref dnormSegProgress, ref dnodeIndex, PICKUP_RUN_LENGTH * (-0.5f + i / (pickups.Length - 1.0f)));
			pickups[i].SetPos(dnodeIndex, dnormSegProgress, this.track);
		}
	}
	
	public bool visible
	{
		get
		{
			return _visible;
		}
		set
		{
			if (_visible == value)
			{
				return;
			}
			
			_visible = value;
			
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = visible;
			}
		}
	}
}
