/// <summary>
/// Holds one constant achievement id string for use with Play Games calls.
/// </summary>
public static class GPGSIds
{
	public const string achievement_testovoe_dostijenie = "ACHIEVEMENT_ID_PLACEHOLDER";
}
