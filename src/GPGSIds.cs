/// <summary>
/// Constant identifier strings for leaderboards and achievements, named with a leaderboard_ or
/// achievement_ prefix. The best-scorer and ace-survivor achievements each come in five tiers,
/// suffixed 1 to 5. Because these are const, the compiler copies each value into every place that
/// reads it, so changing a value means rebuilding any assembly that uses it.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_kills = "LEADERBOARD_KILLS_ID";
	public const string leaderboard_high_score = "LEADERBOARD_HIGH_SCORE_ID";
	public const string leaderboard_gold_gained = "LEADERBOARD_GOLD_GAINED_ID";
	public const string leaderboard_player_exp = "LEADERBOARD_PLAYER_EXP_ID";
	public const string leaderboard_kills_per_death = "LEADERBOARD_KILLS_PER_DEATH_ID";
	public const string achievement_best_scorer_1 = "ACHIEVEMENT_BEST_SCORER_1_ID";
	public const string achievement_best_scorer_2 = "ACHIEVEMENT_BEST_SCORER_2_ID";
	public const string achievement_best_scorer_3 = "ACHIEVEMENT_BEST_SCORER_3_ID";
	public const string achievement_best_scorer_4 = "ACHIEVEMENT_BEST_SCORER_4_ID";
	public const string achievement_best_scorer_5 = "ACHIEVEMENT_BEST_SCORER_5_ID";
	public const string achievement_ace_survivor_1 = "ACHIEVEMENT_ACE_SURVIVOR_1_ID";
	public const string achievement_ace_survivor_2 = "ACHIEVEMENT_ACE_SURVIVOR_2_ID";
	public const string achievement_ace_survivor_3 = "ACHIEVEMENT_ACE_SURVIVOR_3_ID";
	public const string achievement_ace_survivor_4 = "ACHIEVEMENT_ACE_SURVIVOR_4_ID";
	public const string achievement_ace_survivor_5 = "ACHIEVEMENT_ACE_SURVIVOR_5_ID";
	public const string leaderboard_ads_view_count = "LEADERBOARD_ADS_VIEW_COUNT_ID";
}
