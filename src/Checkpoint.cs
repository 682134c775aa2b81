using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A line across the track. Each time the racing player passes it, the clock is topped up.
/// </summary>
public class Checkpoint : TrackItem
{
	/// <summary>
	/// This race's checkpoints, the start line first.
	/// </summary>
	public static List<Checkpoint> checkpoints;
	
	/// <summary>
	/// The player's distanceTraveled at which it is next passed.
	/// </summary>
	[System.NonSerialized]
	public float nextDistance;
	
	void Update()
	{
		if (GameController.Instance.stage == EStage.RACING && Vehicle.player.distanceTraveled >= nextDistance)
		{
			nextDistance += TrackManager.Instance.lapLength;
			GameController.Instance.checkpointsReached++;
			GameController.Instance.AddTime();
		}
	}
}
