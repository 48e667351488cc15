/*
 * Google Play Games ids for the achievements and for the kills and coins leaderboards, kept as
 * named constants so callers never repeat raw id strings.
 */
using UnityEngine;


/// <summary>
/// These are const, so each value is compiled into every assembly that uses it. After an id
/// changes, code in other assemblies must be rebuilt to see the new value.
/// </summary>
public static class GPGSIds {
	public const string achievement_senior_mechanic = "<ACHIEVEMENT_SENIOR_MECHANIC_ID>";
	public const string achievement_champion = "<ACHIEVEMENT_CHAMPION_ID>";
	public const string achievement_trainee_defender = "<ACHIEVEMENT_TRAINEE_DEFENDER_ID>";
	/// <summary>
	/// Leaderboard ids are mixed in among the achievement ids. The leaderboard_ prefix tells them
	/// apart, not their position in the list.
	/// </summary>
	public const string leaderboard_kills = "<LEADERBOARD_KILLS_ID>";
	public const string achievement_trainee_mechanic = "<ACHIEVEMENT_TRAINEE_MECHANIC_ID>";
	public const string achievement_hunter = "<ACHIEVEMENT_HUNTER_ID>";
	public const string achievement_decuman = "<ACHIEVEMENT_DECUMAN_ID>";
	public const string achievement_unstoppable = "<ACHIEVEMENT_UNSTOPPABLE_ID>";
	public const string achievement_road_roller = "<ACHIEVEMENT_ROAD_ROLLER_ID>";
	public const string achievement_junior_defender = "<ACHIEVEMENT_JUNIOR_DEFENDER_ID>";
	public const string achievement_strongman = "<ACHIEVEMENT_STRONGMAN_ID>";
	public const string achievement_juggernaut = "<ACHIEVEMENT_JUGGERNAUT_ID>";
	public const string achievement_junior_mechanic = "<ACHIEVEMENT_JUNIOR_MECHANIC_ID>";
	public const string achievement_magnat = "<ACHIEVEMENT_MAGNAT_ID>";
	public const string leaderboard_coins = "<LEADERBOARD_COINS_ID>";
	public const string achievement_senior_defender = "<ACHIEVEMENT_SENIOR_DEFENDER_ID>";
	public const string achievement_fireman = "<ACHIEVEMENT_FIREMAN_ID>";
	public const string achievement_rocketeer = "<ACHIEVEMENT_ROCKETEER_ID>";

}
