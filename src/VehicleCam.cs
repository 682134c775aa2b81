using UnityEngine;

/// <summary>
/// Follows the target vehicle, posed by camType: far back for the pullback, close behind while
/// racing, and circling it at the results.
/// </summary>
public class VehicleCam : MonoBehaviour
{
	const float HEIGHT = 0.5f;
	const float PITCH = 15f;
	const float CIRCLE_DEGREES_PER_SECOND = 30f;
	/// <summary>
	/// Indexed by ECamType.
	/// </summary>
	static readonly float[] DISTANCE_BEHIND = { 2f, 1f, 1.5f };
	
	public static VehicleCam Instance;
	
	[System.NonSerialized]
	public Vehicle target;
	[System.NonSerialized]
	public ECamType camType;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Update()
	{
		SnapToTarget();
	}
	
	public void SnapToTarget()
	{
		float yaw = target.transform.rotation.eulerAngles.y + (camType == ECamType.CIRCLE ? Time.time * CIRCLE_DEGREES_PER_SECOND : 0f);
		transform.rotation = Quaternion.Euler(new Vector3(PITCH, yaw, 0f));
		transform.position = target.transform.position + Vector3.up * HEIGHT - transform.forward * DISTANCE_BEHIND[(int)camType];
	}
	
	/// <summary>
	/// How far pos lies ahead of the camera along its facing; negative behind it.
	/// </summary>
	public float DistanceInFront(Vector3 pos)
	{
		return Vector3.Dot(transform.forward, pos - transform.position);
	}
}
