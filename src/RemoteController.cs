using System;

/// <summary>
/// Text forms of item lists that come from the balance data and the server.
/// </summary>
public static class RemoteController
{
	/// <summary>
	/// "id:count,id:count" (a missing count means 1).
	/// </summary>
	public static int IDS_ITEMS = 1;
	/// <summary>
	/// "id,id" (one of each).
	/// </summary>
	public static int IDS_ONLY = 2;
}
