using System.Xml.Serialization;
using UnityEngine;
public partial class GeneratedLevels {
	static string[] levelNames = new string[165 ]; 
	static string[] levelStrings = new string[165 ];			

	// The level names of the six floors, in the order of GeneratedLevelCollectionXml, as LevelSelectMenu asks for them (node name + ".xml").
	static string[] _names = new string[]{
		"D001", "D002", "D003", "D004", "D005", "D006", "D007", "D008", "D009", "D010", "D011", "D012", "D013", "D014", "D015", "D016", "D017", "D018", "D019", "D020", "D021", "D022", "D023", "D024", "D025", "D026", "D027", "D028", "D029", "D030",
		"E001", "E002", "E003", "E004", "E005", "E006", "E007", "E008", "E009", "E010", "E011", "E012", "E013", "E014", "E015", "E016", "E017", "E018", "E019", "E020", "E021", "E022", "E023", "E024", "E025", "E026", "E027", "E028", "E029", "E030",
		"A001introduction", "A002firstTilting", "A003", "A004", "A005", "A006firstHinges", "A007", "A008", "A009", "A010firstBreakable", "A011firstLasers", "A012", "A013", "A014firstSwitch", "A015firstBoss", "A016Lou", "A017", "A018", "A019", "A020firstCages", "A021", "A022", "A023", "A024", "A025", "A026", "A027firstMotors", "A028", "A029Milo", "A030",
		"B001Ravi", "B002FirstFire", "B003", "B004", "B005Ravi", "B006", "B007", "B008", "B009", "B010", "B011", "B012", "B013Milo", "B014", "B015", "B016", "B017Milo", "B018", "B019Ravi", "B020Milo", "B021", "B022Milo", "B023", "B024", "B025", "B026", "B027", "B028", "B029", "B030",
		"C001", "C002", "C003Milo", "C004", "C005Lou", "C006", "C007", "C008", "C009", "C010", "C011Lou", "C012Lou", "C013Ravi", "C014Ravi", "C015", "C016", "C017Milo", "C018", "C019", "C020", "C021", "C022", "C023", "C024", "C025", "C026Lou", "C027Milo", "C028", "C029", "C030",
		"Lite001", "Lite002", "Lite003", "Lite004", "Lite005", "Lite006", "Lite007", "Lite008", "Lite009", "Lite010", "Lite011", "Lite012", "Lite013", "Lite014", "Lite015"
	};

	// Themes: { solid/attribute/wallpaper sprite suffix, camera background color, wallpaper back color, wallpaper front (tile tint) color }.
	static string[][] _themes = new string[][]{
		new string[]{ "Everdear", "RGBA(0.420, 0.650, 0.900, 1.000)", "RGBA(0.950, 0.900, 0.800, 1.000)", "RGBA(1.000, 1.000, 1.000, 1.000)" },
		new string[]{ "Retro",    "RGBA(0.900, 0.600, 0.300, 1.000)", "RGBA(0.950, 0.850, 0.650, 1.000)", "RGBA(1.000, 0.950, 0.900, 1.000)" },
		new string[]{ "Sewer",    "RGBA(0.200, 0.350, 0.250, 1.000)", "RGBA(0.550, 0.650, 0.550, 1.000)", "RGBA(0.900, 1.000, 0.900, 1.000)" }
	};

	static string[] _skins = new string[]{ "STACHE", "MR_PATCH", "TWITCH", "NONE" };

	// The plainest playable level, in the format LevelLoader reads and getLevelXmlString writes. The play area is the
	// 15x10 world units a camera of orthographicSize 5 shows at 960x640, enclosed by 1 unit thick SOLID walls.
	// {0} theme, {1} background color, {2} wallpaper back color, {3} wallpaper front color, {4} help entry, {5} block skin, {6} par.
	const string _levelTemplate =
@"<Level music='default' par='{6}'>
  <Object type='LEVEL_COLLISION_GRAPHICS' X='0' Y='0' OTHER='backgroundColor:{1};solidSprite:solid{0};attributeSprite:attribute{0};{4}' />
  <Object type='WALLPAPER' X='0' Y='0' SCALE_X='15.5' SCALE_Y='10.5' SPRITE_NAME='wallpaper{0}' OTHER='backColor:{2};frontColor:{3};' />
  <Object type='SOLID' X='0' Y='-4.5' SCALE_X='15' SCALE_Y='1' />
  <Object type='SOLID' X='0' Y='4.5' SCALE_X='15' SCALE_Y='1' />
  <Object type='SOLID' X='-7' Y='0' SCALE_X='1' SCALE_Y='8' />
  <Object type='SOLID' X='7' Y='0' SCALE_X='1' SCALE_Y='8' />
  <Object type='BLOCK' X='-6' Y='-3.5' SCALE_X='1' SCALE_Y='1' SPRITE_NAME='squareBlock' ATTRIBUTE_SPRITE_NAME='{5}' />
  <Object type='TREASURE' X='0' Y='-3.5' />
  <Object type='DAMSEL' X='4.5' Y='-3.5' />
  <Object type='PLAYER' X='-4.5' Y='-3.5' />
</Level>";

	/// <summary>
	/// Fills levelNames and levelStrings with the 165 levels of the six floors.
	/// </summary>
	public static void init() {
		for (int i=0; i<165; i++) {
			string name = _names[i];
			char floor = name[0];
			string[] theme = _themes[(floor == 'B') ? 1 : (floor == 'C' || floor == 'E') ? 2 : 0];

			// A level introducing something ("introduction", "firstXxx") opens with the help screen of that name.
			string topic = name.TrimStart("ABCDELite".ToCharArray()).TrimStart("0123456789".ToCharArray());
			if (name == "Lite001") {
				topic = "introduction";
			}
			string help = string.Empty;
			if (topic == "introduction" || topic.ToLower().StartsWith("first")) {
				help = "help:" + char.ToLower(topic[0]) + topic.Substring(1) + ";";
			}

			levelNames[i] = name + ".xml";
			levelStrings[i] = string.Format(_levelTemplate, theme[0], theme[1], theme[2], theme[3], help, _skins[i % 4], 1);
		}
	}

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
