using System.Net;

/// <summary>
/// Shared between a WebAsync coroutine and the thread-pool callbacks of its request.
/// </summary>
public class RequestState
{
	public WebRequest webRequest;
	public string errorMessage;
	/// <summary>Set by the response callback once errorMessage holds its final value.</summary>
	public volatile bool responded;
}
