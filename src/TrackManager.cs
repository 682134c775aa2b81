using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the lanes of the loop, from left to right, and everything placed on them.
/// </summary>
public class TrackManager : MonoBehaviour
{
	public const float LANE_WIDTH = 0.3f;
	const int CHECKPOINTS_PER_LAP = 2;
	const float FIRST_OBSTACLE_DISTANCE = 10f;
	const float OBSTACLE_SPACING = 8f;
	const int AI_VEHICLE_COUNT = 3;
	const float AI_VEHICLE_SPACING = 12f;
	
	public static TrackManager Instance;
	
	public Track[] tracks;
	
	/// <summary>
	/// The player first, then the AI cars.
	/// </summary>
	public List<Vehicle> vehicles = new List<Vehicle>();
	public List<TrackItem> items = new List<TrackItem>();
	
	void Awake()
	{
		Instance = this;
		Checkpoint.checkpoints = new List<Checkpoint>();
	}
	
	public EObstacle randomObstacle
	{
		get
		{
			return (EObstacle)Random.Range(0, 3);
		}
	}
	
	/// <summary>
	/// The length of the middle lane.
	/// </summary>
	public float lapLength
	{
		get
		{
			return tracks[tracks.Length / 2].length;
		}
	}
	
	public void AddTrackItem(TrackItem item, float distance, Track track, bool moveAwayFromOthers)
	{
		int nodeIndex = 0;
		float normSegProgress = 0f;
		track.IncSegDist(ref normSegProgress, ref nodeIndex, distance);
		item.SetPos(nodeIndex, normSegProgress, track, moveAwayFromOthers);
		
		items.Add(item);
		if (item is Vehicle)
		{
			vehicles.Add((Vehicle)item);
		}
	}
	
	/// <summary>
	/// Lays the checkpoints, obstacles along the loop on random lanes, and a few AI cars ahead.
	/// </summary>
	public void AddTrackItems()
	{
		float lap = lapLength;
		for (int i = 0; i < CHECKPOINTS_PER_LAP; i++)
		{
			Checkpoint checkpoint = new GameObject("Checkpoint").AddComponent<Checkpoint>();
			AddTrackItem(checkpoint, lap * i / CHECKPOINTS_PER_LAP, tracks[tracks.Length / 2], false);
			// The start line counts from the first full lap, not at the launch.
			checkpoint.nextDistance = (i == 0 ? lap : lap * i / CHECKPOINTS_PER_LAP);
			Checkpoint.checkpoints.Add(checkpoint);
		}
		
		for (float distance = FIRST_OBSTACLE_DISTANCE; distance < lap - FIRST_OBSTACLE_DISTANCE; distance += OBSTACLE_SPACING)
		{
			Obstacle obstacle = GameResourceManager.Get<Obstacle>("Obstacle");
			obstacle.type = randomObstacle;
			AddTrackItem(obstacle, distance, MathHelper.Choose(tracks), true);
		}
		
		EVehicle[] vehicleTypes = (EVehicle[])System.Enum.GetValues(typeof(EVehicle));
		for (int i = 1; i <= AI_VEHICLE_COUNT; i++)
		{
			AddTrackItem(GameResourceManager.Get<Vehicle>(MathHelper.Choose(vehicleTypes)), i * AI_VEHICLE_SPACING, MathHelper.Choose(tracks), true);
		}
	}
}
