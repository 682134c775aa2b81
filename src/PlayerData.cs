using UnityEngine;
using System;
using System.Collections.Generic; 

public class PlayerData : MonoBehaviour
{
	const string BEST_DIST_KEY = "BestDistance";
	const string TRUCK_CODE_ENTERED_KEY = "truckCodeEntered";
	public static EVehicle playerVehicle = EVehicle.F1;
	
	// rank thresholds
	public static Dictionary<EVehicle, float[]> ranks = new Dictionary<EVehicle, float[]>()
	{
		{ EVehicle.F1, new float[]{200, 300, 400} },
		{ EVehicle.Buggy, new float[]{250, 350, 450} },
		{ EVehicle.Truck, new float[]{300, 400, 500} }
	};
	
	/// <summary>
	/// Personal bests, loaded lazily from PlayerPrefs by GetPersonalBest.
	/// </summary>
	static Dictionary<EVehicle, float> _records = new Dictionary<EVehicle, float>();
	
	public static void Reset()
	{
		// set best distances to zero
		foreach (string vehicle in Enum.GetNames(typeof(EVehicle)))
		{
			// Enum.GetNames gives the same names as the vehicle.ToString() keys used below.
			PlayerPrefs.SetFloat(BEST_DIST_KEY + "_" + vehicle, 0f);
		}
		
		_records.Clear();
		
		// lock the truck again
		PlayerPrefs.SetInt(TRUCK_CODE_ENTERED_KEY, 0);
	}
	
	public static bool RecordDistance(float distance, EVehicle vehicle)
	{
		// Only a strictly greater distance counts, so a tie returns false. A new best goes to both
		// PlayerPrefs and the cache.
		if (distance > GetPersonalBest(vehicle))
		{
			PlayerPrefs.SetFloat(BEST_DIST_KEY + "_" + vehicle.ToString(), distance);
			_records[vehicle] = distance;
			return true;
		}
		
		return false;
	}
	
	public static float GetPersonalBest(EVehicle vehicle)
	{
		// if this vehicle's pb hasn't been retrieved from PlayerPrefs, then retrieve it and store it
		if (!_records.ContainsKey(vehicle))
		{
			_records[vehicle] = PlayerPrefs.GetFloat(BEST_DIST_KEY + "_" + vehicle.ToString(), 0);
		}
		
		return _records[vehicle];
	}
	
	/// <summary>
	/// Thresholds must ascend so the last one met is the highest. F1 at 350 gives 1, and below 200
	/// gives -1.
	/// </summary>
	public static int GetRank(EVehicle vehicle, float distance)
	{
		// default rank = -1 (can't beat the first rank)
		int rank = -1;
		// iterate through ranks from lowest to highest
		for (int i = 0; i < ranks[vehicle].Length; i++) 
		{
			// if distance is greater than a given rank
			if (distance >= ranks[vehicle][i])
			{
				// set rank to the correct number
				rank = i;
			}
		}
		
		return rank;
	}
	
	public static bool truckCodeEntered
	{
		get
		{
			// Stored as 1 or 0. Any other stored value reads as not entered.
			return PlayerPrefs.GetInt(TRUCK_CODE_ENTERED_KEY, 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(TRUCK_CODE_ENTERED_KEY, value ? 1 : 0);
		}
	}
	
	public static bool isTruckUnlocked
	{
		get
		{
			// Unlocked by code or link, or by reaching rank 0 with both F1 and Buggy.
			return truckCodeEntered || f1AndBuggyCompleted;
		}
	}

	public static float worldRankPercent(float distance, float averageDistance = 300)
	{
		// Cosine ease from 1 at distance 0 to 0 at twice the average. With 300: 150 gives about
		// 0.85, 300 gives 0.5, 600 or more gives 0.
		distance = Mathf.Clamp(distance, 0, averageDistance * 2);
		return (Mathf.Cos(distance / (averageDistance * 2) * Mathf.PI) + 1) * 0.5f;
	}
	
	public static bool f1AndBuggyCompleted
	{
		get
		{
			return (GetRank(EVehicle.F1, GetPersonalBest(EVehicle.F1)) >= 0 &&
				GetRank(EVehicle.Buggy, GetPersonalBest(EVehicle.Buggy)) >= 0);
		}
	}
}
