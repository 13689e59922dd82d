using System;

/// <summary>
/// The stores the game is built for (GameData.editor_force_platform).
/// </summary>
public static class PlatformSpecific_Common
{
	public const int MARKET_IOS = 1;
	public const int MARKET_ANDROID = 2;
	public const int MARKET_AMAZON = 3;
	public const int MARKET_WP = 4;
}
