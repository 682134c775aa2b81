/*
 * A single collectible owned by an Obstacle. While uncollected and its parent is visible, it tests
 * the player for collision every frame and spins its model.
 */
using UnityEngine;

public class Pickup : TrackItem
{
	float randomRotation;
	bool _collected;
	public Obstacle parentTIO;
	public Transform model;
	public int index;
	
	void Awake()
	{
		randomRotation = Random.value * 360.0f;
		collisionRadiusSquared = Obstacle.COLLISION_RADIUS_SQUARED;
	}
	
	void Update()
	{
		if (collected || !parentTIO.visible)
		{
			return;
		}
		
		if (Vehicle.player.IsCollidingWith(this))
		{
			Hit(Vehicle.player);
		}
		
		// index * 20 offsets each pickup's spin angle within a row.
		model.localEulerAngles = (-Vector3.right) * 90.0f + Vector3.up * (Time.time * 180.0f + index * 20);
	}
	
	void Hit(Vehicle vehicle)
	{
		collected = true;
		// Pitch rises with pickups collected, for example 10 gives 1.1, and Lerp clamps it at 1.2
		// from 20 onward.
		AudioFacade.Instance.PlaySound("stud_collect", vehicle.transform, 1f, 0.0f, false, Mathf.Lerp(1,1.2f,vehicle.numPickupsCollected/20f));
		vehicle.PickupCollected();
	}
	
	public bool collected
	{
		get
		{
			return _collected;
		}
		set
		{
			if (value == _collected)
			{
				return;
			}
			
			_collected = value;
			
			// Deactivating the object stops Update, and Obstacle.Respawn clears collected to bring
			// it back.
			gameObject.SetActive(!value);
		}
	}
}
