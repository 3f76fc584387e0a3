/// <summary>
/// Compile-time string constants for ten achievement identifiers and one leaderboard identifier,
/// grouped by explorer rank plus master and conqueror. Because they are const, each value is baked
/// at compile time into any assembly that references it, so editing one here means rebuilding those
/// callers.
/// </summary>
public static class GPGSIds
{
    public const string achievement_adept_explorer_i = "YOUR_ACHIEVEMENT_ID_ADEPT_EXPLORER_I";
    public const string achievement_veteran_explorer_ii = "YOUR_ACHIEVEMENT_ID_VETERAN_EXPLORER_II";
    public const string achievement_professional_explorer_i = "YOUR_ACHIEVEMENT_ID_PROFESSIONAL_EXPLORER_I";
    public const string achievement_professional_explorer_ii = "YOUR_ACHIEVEMENT_ID_PROFESSIONAL_EXPLORER_II";
    public const string achievement_adept_explorer_ii = "YOUR_ACHIEVEMENT_ID_ADEPT_EXPLORER_II";
    public const string achievement_novice_explorer_i = "YOUR_ACHIEVEMENT_ID_NOVICE_EXPLORER_I";
    public const string leaderboard_star_score = "YOUR_LEADERBOARD_ID_STAR_SCORE";
    public const string achievement_veteran_explorer_i = "YOUR_ACHIEVEMENT_ID_VETERAN_EXPLORER_I";
    public const string achievement_novice_explorer_ii = "YOUR_ACHIEVEMENT_ID_NOVICE_EXPLORER_II";
    public const string achievement_master_explorer = "YOUR_ACHIEVEMENT_ID_MASTER_EXPLORER";
    public const string achievement_conqueror = "YOUR_ACHIEVEMENT_ID_CONQUEROR";
}
