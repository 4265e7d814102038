/// <summary>
/// Receives float additions to the maximum progress, and a call when API loading ends.
/// </summary>
public interface IApiLoader
{
	void AddMaxProgress(float value);
	void ApiLoadEnd();
}
