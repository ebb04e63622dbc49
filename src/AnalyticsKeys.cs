/// <summary>
/// Event names are built by joining a key and its suffixes, e.g. watched_video + _coins.
/// </summary>
public static class AnalyticsKeys {
	public const string watched_video = "watched_video";
	public const string unlock_ball = "unlock_ball";
	public const string prize_game_played = "prize_game_played";
	public const string free_gift_pressed = "free_gift_pressed";
	public const string purchased_from_gameover = "purchased_from_gameover";

	public const string _coins = "_coins";
	public const string _try_ball = "_try_ball";
	public const string _revive = "_revive";
	public const string _gift = "_gift";
	public const string _ball = "_ball";
	public const string _video = "_video";
	public const string _prize = "_prize";
}
