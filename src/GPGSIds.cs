/// <summary>
/// Holds string constants that serve as identifiers for achievements and leaderboards. The prefix
/// of each field name, achievement_ or leaderboard_, tells which kind it is, so callers use these
/// fields instead of repeating literals. Because they are const, their values are compiled into
/// every place that uses them.
/// </summary>
public static class GPGSIds {
	public const string achievement_box_open = "ACHIEVEMENT_BOX_OPEN_ID";
	public const string achievement_collector_i = "ACHIEVEMENT_COLLECTOR_I_ID";
	public const string achievement_box_destroyer = "ACHIEVEMENT_BOX_DESTROYER_ID";
	public const string achievement_box_collector = "ACHIEVEMENT_BOX_COLLECTOR_ID";
	public const string achievement_test = "ACHIEVEMENT_TEST_ID";
	public const string achievement_collector_ii = "ACHIEVEMENT_COLLECTOR_II_ID";
	public const string leaderboard_arena_coin = "LEADERBOARD_ARENA_COIN_ID";
	public const string achievement_legend = "ACHIEVEMENT_LEGEND_ID";
	public const string achievement_veteran = "ACHIEVEMENT_VETERAN_ID";
	public const string achievement_arena_2 = "ACHIEVEMENT_ARENA_2_ID";
	public const string achievement_arena_3 = "ACHIEVEMENT_ARENA_3_ID";
	public const string achievement_rookie = "ACHIEVEMENT_ROOKIE_ID";
	public const string leaderboard_test = "LEADERBOARD_TEST_ID";
}
