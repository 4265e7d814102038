/// <summary>
/// Lets other code close a popup through one parameterless call, with no result returned.
/// </summary>
public interface ForceClosePopup
{
	void ForceClose();
}
