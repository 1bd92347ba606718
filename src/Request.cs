using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// One backend call: a GameSparks LogEvent with this event key and the attributes the subclass adds.
/// On success the response goes to the success callback and then to GlobalResponse (server-side changes
/// of the user); on failure to GlobalResponse.OnAnyRequestFail and the fail callback. A request
/// made to block the others holds every later request until its own answer has come.
/// </summary>
public class Request
{
	private static Request blockingRequest;
	private static readonly Queue<Request> waitingRequests = new Queue<Request>();

	protected string eventKey;

	private readonly LogEventRequest request;
	private readonly bool blockOtherRequestsTillResponse;
	private float sendTime;
	private Action successCallback;
	private Action failCallback;

	/// <summary>
	/// The server's pushed messages reach GlobalMessage from the first request on.
	/// </summary>
	static Request()
	{
		ScriptMessage.Listener += GlobalMessage.OnAnyMessageReceived;
	}

	public Request(string eventKey) : this(eventKey, false)
	{
	}

	public Request(string eventKey, bool blockOtherRequestsTillResponse)
	{
		this.eventKey = eventKey;
		this.blockOtherRequestsTillResponse = blockOtherRequestsTillResponse;
		request = new LogEventRequest().SetEventKey(eventKey);
	}

	public string EventKey
	{
		get { return eventKey; }
	}

	/// <summary>
	/// Seconds from sending to the answer (real time).
	/// </summary>
	public float RequestTime { get; private set; }

	protected void AddAttribute(string name, string value)
	{
		request.SetEventAttribute(name, value);
	}

	protected void AddAttribute(string name, long value)
	{
		request.SetEventAttribute(name, value);
	}

	protected void AddAttribute(string name, bool value)
	{
		request.SetEventAttribute(name, value);
	}

	protected void AddAttribute(string name, IList<string> values)
	{
		request.SetEventAttribute(name, values);
	}

	/// <summary>
	/// Sends JSON text as an object attribute: {key: json}; the wrapping key lets arrays go as
	/// attributes too. With asObject false the text goes as a string under the key.
	/// </summary>
	protected void AddJson(string name, string key, string json, bool asObject = true)
	{
		GSRequestData data = new GSRequestData();
		if (asObject)
		{
			data.AddJSONStringAsObject(key, json);
		}
		else
		{
			data.AddString(key, json);
		}
		request.SetEventAttribute(name, data);
	}

	public void Send(Action successCallback, Action failCallback = null)
	{
		this.successCallback = successCallback;
		this.failCallback = failCallback;
		if (blockingRequest != null)
		{
			waitingRequests.Enqueue(this);
			return;
		}
		SendNow();
	}

	private void SendNow()
	{
		if (blockOtherRequestsTillResponse)
		{
			blockingRequest = this;
		}
		sendTime = Time.realtimeSinceStartup;
		if (RequestAnalytic.instance != null)
		{
			RequestAnalytic.instance.StartEvent(this, eventKey);
		}
		request.Send(OnSuccess, OnFail);
	}

	private void OnSuccess(LogEventResponse response)
	{
		OnAnswer(true);
		SuccessCallback(response);
	}

	private void OnFail(LogEventResponse response)
	{
		OnAnswer(false);
		FailCallback(response);
	}

	/// <summary>
	/// Times the request and, if it was the one blocking, sends what waited for it (up to the next
	/// request that blocks).
	/// </summary>
	private void OnAnswer(bool isSuccess)
	{
		RequestTime = Time.realtimeSinceStartup - sendTime;
		if (RequestAnalytic.instance != null)
		{
			RequestAnalytic.instance.EndEvent(this, eventKey, isSuccess);
		}
		if (blockingRequest != this)
		{
			return;
		}
		blockingRequest = null;
		while (blockingRequest == null && waitingRequests.Count > 0)
		{
			waitingRequests.Dequeue().SendNow();
		}
	}

	protected virtual void SuccessCallback(LogEventResponse response)
	{
		// The callback raises BackendServices.onAnyRequestSuccess, whose record the server's changes attach to.
		if (successCallback != null)
		{
			successCallback();
		}
		GlobalResponse.OnAnyRequestSuccess(response, this);
	}

	protected virtual void FailCallback(LogEventResponse response)
	{
		Debug.LogWarning("Request " + eventKey + " failed: " + (response.Errors != null ? response.Errors.JSON : string.Empty));
		GlobalResponse.OnAnyRequestFail(response, this);
		if (failCallback != null)
		{
			failCallback();
		}
	}
}
