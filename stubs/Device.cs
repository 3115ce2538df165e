// Stand-in for the phone: toasts and local notifications are printed, and the notifications kept for the run.
using System;
using System.Collections.Generic;

public static class Device
{
	public static readonly List<KeyValuePair<DateTime, string>> notifications = new List<KeyValuePair<DateTime, string>>();

	public static void ShowToast(string text)
	{
		Console.WriteLine("Toast: " + text);
	}

	public static void ScheduleNotification(string title, string message, DateTime when, bool sound)
	{
		notifications.Add(new KeyValuePair<DateTime, string>(when, title));
		Console.WriteLine("Notification at " + when.ToString("HH:mm:ss") + ": " + title + " / " + message + (sound ? " (sound)" : ""));
	}
}
