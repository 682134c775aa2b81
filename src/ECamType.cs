/// <summary>
/// Three values, PULLBACK, BEHIND and CIRCLE, numbered 0 to 2 in order.
/// </summary>
public enum ECamType
{
	PULLBACK,
	BEHIND,
	CIRCLE
}
