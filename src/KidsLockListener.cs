/// <summary>
/// Receives a single parameterless SuccessEvent call, with no data passed along.
/// </summary>
public interface KidsLockListener
{
	void SuccessEvent();
}
