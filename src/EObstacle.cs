/// <summary>
/// Three values, Barrier, Boost and Pickups, numbered 0 to 2 in order.
/// </summary>
public enum EObstacle
{
	Barrier,
	Boost,
	Pickups
}
