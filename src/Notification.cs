using System;

/// <summary>
/// A local notification that NotificationManager hands to the platform to show at FireTime.
/// </summary>
public class Notification
{
	public string Title { get; set; }

	public string Subtitle { get; set; }

	public DateTime FireTime { get; set; }

	public NotificationType Type { get; set; }
}
