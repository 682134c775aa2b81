/// <summary>
/// The names are also the names of the vehicle prefabs.
/// </summary>
public enum EVehicle
{
	F1,
	Buggy,
	Truck
}
