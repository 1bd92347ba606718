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

	public void Send(Action<T> successCallback, Action failCallback = null)
	{
		this.successCallback = successCallback;
		base.Send(null, failCallback);
	}

	/// <summary>
	/// The output is read and handed on, then the server's changes are applied (as in Request).
	/// </summary>
	protected override void SuccessCallback(LogEventResponse response)
	{
		T output = Response(response);
		if (successCallback != null)
		{
			successCallback(output);
		}
		base.SuccessCallback(response);
	}

	protected abstract T Response(LogEventResponse response);
}
