using System.Text;
using System.Xml;

/// <summary>
/// The sprite maps SpriteLoader reads: one &lt;Sprites&gt; document per SpriteLayer, in enum order.
/// A sprite is &lt;Sprite name='' left='' bottom='' width='' height=''&gt; (pixels in its sheet) with optional
/// &lt;Animation name='' loop='' fps=''&gt; children holding &lt;Frame left='' bottom='' /&gt;; loop -1 repeats
/// forever, 0 plays once and ends. The BACKGROUND document is GeneratedBackgroundSpriteXml's.
/// </summary>
public class GeneratedSpriteXml
{
	private const int SheetWidth = 2048;

	// One entry per sprite shape: "name[,name...] width height [animation:loop:frames[:fps] ...]".
	// Missing art is blank: the sprites are laid out row by row in a notional sheet, an animation's
	// frames side by side from the sprite's own rectangle onwards.
	private static string[] _shopThumbnails = new string[]{
		"thumbEverdear,thumbEverdearHard,thumbRetro,thumbSewer,thumbSewerHard,thumbTreasures 256 160"
	};

	private static string[][] _sheets = new string[][]{
		new string[]{ // MAIN: level objects and their effects
			"player 64 64 idle:-1:4 flying:-1:4 falling:-1:2 knockBack:0:4 winPose:0:4 charge:-1:2",
			"damsel1,damsel2,damsel3,damsel4 64 64 idle:-1:4 crushed:0:4",
			"freeDamsel,freeDamsel1,freeDamsel2,freeDamsel3,freeDamsel4 64 64 jumpUp:0:4 fly:-1:4",
			"speechBubble 64 48",
			"captainKnockbackEffect 64 64 knockback:0:6:20",
			"squareBlock,block 64 64",
			"longBlock 128 32",
			"stacheFace,drTwitchFace 48 48 idle:-1:2:4 scared:-1:2 variation:0:4",
			"mrPatchFace 32 40 idle:-1:2:4 scared:-1:2 variation:0:4",
			"stacheHair,drTwitchHair 64 24",
			"mrPatchHair 32 24",
			"mrPatchEye 12 12",
			"outlineHorizontal 64 4",
			"outlineVertical 4 64",
			"breakable 64 64",
			"crack1,crack2,crack3 32 32",
			"bandage 32 16",
			"treasure,treasure1,treasure2,treasure3 32 32",
			"key 40 30",
			"cage 64 64",
			"hinge 16 16",
			"fire 64 64 burn:-1:4",
			"laserCannon 64 64 on:-1:2 off:0:1",
			"laserBeam 16 64 beam:-1:2",
			"panelSwitch 64 16 up:0:2 down:0:2",
			"motor 64 64 on:-1:4 off:0:1",
			"motorIndicator 64 64 cw:-1:4 ccw:-1:4",
			"bubble 128 128",
			"bubbleBurst,mineBurst 128 128 burst:0:4",
			"drBubble 96 96 idle:0:4 laugh:0:4 hurt:0:4 outro:-1:4",
			"propeller 96 32 idle:-1:3",
			"gum,smoke,gumSmear 32 32",
			"mineBubble 64 64",
			"score200,score500,score1000,score2000 64 32",
			"dustParticle,smokeParticle,fireParticle,hit,treasureCollectedParticle,treasureDestroyedParticle,breakableDestroyedParticle,cageOpenParticle,damselCrushedParticle,damselSplashParticle,laserDestroyedParticle,bubbleBurstParticle,savedDamselParticle,starParticle 32 32 once:0:4"
		},
		null, // BACKGROUND: GeneratedBackgroundSpriteXml.xmlDocument
		new string[]{ // GUI: in-game screens, dialogs and buttons
			"shopBox,shopRestorePurchases,boughtOverlay,coinsFew,coinsMany,treasurePack 128 128",
			"buttonPause,buttonUnpause,buttonRetry,buttonNext,buttonMenu,buttonSkip,buttonBack,buttonLeft,buttonRight,buttonShop,buttonOptions,buttonCredits,buttonCalibrate,buttonTwitter,buttonBrowser,buttonOtherTitles,buttonBuy,buttonClose,buttonTilt,buttonDraw,buttonSound,buttonMusic,disabledCross 96 96",
			"checkboxOn,checkboxOff,gradeStar,treasureIcon,specialCondition 48 48",
			"levelSelectItem,levelSelectItemLocked 96 96",
			"dialogSuccess,dialogFailure,dialogPause,dialogOptions,dialogShopPopup,dialogCoins,dialogWait,dialogCalibrate,dialogCredits,helpScreen,floorClearBackground 512 320",
			"oneJumpSpecial 128 64 beatThePar:0:6",
			"newHighScore 128 64 newHighScoreGlimmer:0:6",
			"failMarker 64 64 show:0:4",
			"cutsceneDoctor,cutsceneObject 96 96",
			"transition,blackBorder 8 8",
			"pauseSymbol 18 18",
			"getReadyGo 256 64 show:0:4"
		},
		new string[]{ // MENU: title screen, floors menu, level select
			"wallSide1,wallSide2 64 256",
			"balcony,windowSill,sittingBird,flower 96 64",
			"bricks1 64 64",
			"cloud 128 64",
			"scraper 128 256",
			"floorSign,statsBackground 256 96",
			"medal 48 48",
			"tweet 64 48",
			"titleText 373 124",
			"menuBackground 512 320"
		},
		_shopThumbnails, // SHOP_VANILLA
		_shopThumbnails  // SHOP_DLC1
	};

	private static string[] _xmls = build();

	private static string[] build()
	{
		string[] xmls = new string[_sheets.Length];
		for (int s = 0; s < _sheets.Length; s++)
		{
			if (_sheets[s] == null)
			{
				continue;
			}
			StringBuilder xml = new StringBuilder("<Sprites>");
			int left = 0, bottom = 0, rowHeight = 0;
			foreach (string entry in _sheets[s])
			{
				string[] parts = entry.Split(' ');
				int w = int.Parse(parts[1]);
				int h = int.Parse(parts[2]);
				int cells = 1;
				for (int a = 3; a < parts.Length; a++)
				{
					cells += int.Parse(parts[a].Split(':')[2]);
				}
				foreach (string name in parts[0].Split(','))
				{
					if (left + cells * w > SheetWidth)
					{
						left = 0;
						bottom += rowHeight;
						rowHeight = 0;
					}
					xml.AppendFormat("\n  <Sprite name='{0}' left='{1}' bottom='{2}' width='{3}' height='{4}'", name, left, bottom, w, h);
					if (parts.Length == 3)
					{
						xml.Append(" />");
					}
					else
					{
						xml.Append(">");
						int cell = 1;
						for (int a = 3; a < parts.Length; a++)
						{
							string[] anim = parts[a].Split(':');
							int frames = int.Parse(anim[2]);
							xml.AppendFormat("\n    <Animation name='{0}' loop='{1}' fps='{2}'>", anim[0], anim[1], anim.Length > 3 ? anim[3] : "12");
							for (int f = 0; f < frames; f++)
							{
								xml.AppendFormat("\n      <Frame left='{0}' bottom='{1}' />", left + w * cell++, bottom);
							}
							xml.Append("\n    </Animation>");
						}
						xml.Append("\n  </Sprite>");
					}
					left += cells * w;
					rowHeight = System.Math.Max(rowHeight, h);
				}
			}
			xml.Append("\n</Sprites>");
			xmls[s] = xml.ToString();
		}
		return xmls;
	}

	static XmlDocument[] _xmlDocuments; 	//An array of xmlDocuments (built lazily/as needed)
	public static XmlDocument[] xmlDocuments
	{
		get
		{
			if (_xmlDocuments == null)
			{
				int numLayers = _xmls.Length;
				_xmlDocuments = new XmlDocument[numLayers];
				for (int i = 0; i < numLayers; i++)
				{
					if (i == (int)SpriteLayer.BACKGROUND)
					{
						_xmlDocuments[i] = GeneratedBackgroundSpriteXml.xmlDocument;
					}
					else
					{
						_xmlDocuments[i] = new XmlDocument();
						_xmlDocuments[i].LoadXml(_xmls[i]);
					}
				}
			}
			return _xmlDocuments;
		}
	}
}
