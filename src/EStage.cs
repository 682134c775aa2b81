/// <summary>
/// Four values, INTRO, PULLBACK, RACING and RESULTS, numbered 0 to 3 in order.
/// </summary>
public enum EStage
{
	INTRO,
	PULLBACK,
	RACING,
	RESULTS
}
