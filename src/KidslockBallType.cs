/// <summary>
/// Plain enum of three ball colours, valued 0, 1 and 2 in order.
/// </summary>
public enum KidslockBallType
{
	Red,
	Yellow,
	Blue
}
