public partial class GeneratedLevels {
	private static string[] levelNames;
	private static string[] levelStrings;

	/// <summary>
	/// Returns the string paired with the first matching name among the first 165 entries, or an
	/// empty string if none matches.
	/// </summary>
	public static string getLevelString(string levelName) {
		for (int i=0; i<165; i++) {
			if (levelNames[i] == levelName) {
				return levelStrings[i];
			}
		}
		return string.Empty;
	}
}
