// Stand-in for Google Play Games' PlayGamesClientConfiguration and its Builder
// (namespace GooglePlayGames.BasicApi).
namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public bool EnableSavedGames { get; private set; }

		public class Builder
		{
			bool saved_games;

			public Builder EnableSavedGames()
			{
				saved_games = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration { EnableSavedGames = saved_games };
			}
		}
	}
}
