// Stand-in for the ELAN local notifications plugin (ELANManager, ELANNotification): a sent
// notification is logged and kept in ELANManager.scheduled until CancelAllNotifications.
using System.Collections.Generic;
using UnityEngine;

public class ELANNotification
{
	public string title;
	public string message;
	/// <summary>Seconds from now.</summary>
	public int delay;
	public bool useVibration;
	public bool useSound;
	public bool advancedNotification;

	public void send()
	{
		Debug.Log("ELAN: scheduled in " + delay + " s: \"" + title + "\" \"" + message + "\"");
		ELANManager.scheduled.Add(this);
	}
}

public static class ELANManager
{
	public static readonly List<ELANNotification> scheduled = new List<ELANNotification>();

	public static void CancelAllNotifications()
	{
		Debug.Log("ELAN: cancelled " + scheduled.Count + " notifications");
		scheduled.Clear();
	}
}
