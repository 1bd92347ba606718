using System;
using GameSparks.Api.Responses;

/// <summary>
/// A backend call that gives the success callback what Response reads from the answer.
/// </summary>
public abstract class RequestWithOutput<T> : Request
{
	private Action<T> successCallback;

	public RequestWithOutput(string eventKey) : base(eventKey)
	{
	}

	public RequestWithOutput(string eventKey, bool blockOtherRequestsTillResponse) : base(eventKey, blockOtherRequestsTillResponse)
	{
	}

	public void Send(Action<T> successCallback, Action failCallback = null)
	{
		this.successCallback = successCallback;
		base.Send(null, failCallback);
	}

	/// <summary>
	/// The server's changes are applied first, then the output is read and handed on.
	/// </summary>
	protected override void SuccessCallback(LogEventResponse response)
	{
		base.SuccessCallback(response);
		T output = Response(response);
		if (successCallback != null)
		{
			successCallback(output);
		}
	}

	protected abstract T Response(LogEventResponse response);
}
