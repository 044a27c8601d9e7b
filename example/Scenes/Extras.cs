// The achievements hookup (title scene) and the other-titles menu (menu scene).
using System.Collections.Generic;
using PiecesAchivements;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The achievements the scripts report, with their targets from their names.</summary>
	static void AddSocialHookup()
	{
		Add<PiecesSocialHookup>(Obj("PiecesSocialHookup"), h => h.SupportedAchivements = new List<PiecesAchivement>
		{
			Counted("grp.collect1ktreasures", 1000),
			Counted("grp.break1ktreasures", 1000),
			Counted("grp.crush100damsels", 100),
			Counted("grp.extinguish500fires", 500),
			Counted("grp.break500blocks", 500),
			Achievement("grp.beatDrBubbleOnce", 1),
			Achievement("grp.finishFloor1", 1),
			Achievement("grp.finishFloor2", 1),
			Achievement("grp.finishFloor3", 1),
			Achievement("grp.perfectFloor1", 1),
			Achievement("grp.perfectFloor2", 1),
			Achievement("grp.perfectFloor3", 1),
			Achievement("grp.points100k", 100000),
			Achievement("grp.points200k", 200000),
			Achievement("grp.points400k", 400000),
			Achievement("grp.points700k", 700000),
			Achievement("grp.points1m", 1000000),
			Achievement("grp.earn50stars", 50),
			Achievement("grp.earn100stars", 100),
			Achievement("grp.earn200stars", 200),
			Achievement("grp.earn400stars", 400),
		});
	}

	/// <summary>Reported to the platform at each update.</summary>
	static PiecesAchivement Achievement(string id, double target)
	{
		return new PiecesAchivement(id) { Target = target };
	}

	/// <summary>Counted one by one during play: buffered until the scene ends, kept in the prefs and reported
	/// to the platform once complete.</summary>
	static PiecesAchivement Counted(string id, double target)
	{
		PiecesAchivement a = Achievement(id, target);
		a.UsesBufferedReport = true;
		a.OnlyReportWhenCompleted = true;
		return a;
	}

	/// <summary>The other-titles button that slides in once the titles are loaded, the menu it opens (hidden with
	/// all its children until then) and the item each title is copied from.</summary>
	static void AddOtherTitlesMenu()
	{
		GameObject item = Asset("OtherTitlesItem");
		Box(item, 2f, 2f);
		Add<MeshRenderer>(Obj("Icon", item.transform, 0f, 0.2f));
		Text(item.transform, "Text", "", 0f, -0.9f);
		Add<BrowserOpener>(item);
		Resources.Register("OtherTitlesItem", item);

		GameObject button = Obj("OtherTitlesButton", null, 0f, -2.3f, -2f);
		Sprite(button, "buttonOtherTitles");
		Box(button);
		GameObject spotlight = Obj("Spotlight", button.transform, 0f, 0f, -0.1f);
		Add<MeshRenderer>(spotlight);

		GameObject menu = Obj("OtherTitlesMenu", null, 0f, 0f, -3f);
		Obj("ContentAnchor", menu.transform, -4.6f, 1.5f);
		Text(menu.transform, "StatusText", "", 0f, -3.5f);
		GameObject back = Obj("BackButton", menu.transform, -6.5f, -4f);
		Sprite(back, "buttonBack");
		Box(back);
		Add<SendMessageButton>(back, b => b._message = "ClickedBack");
		OtherTitlesMenuTumbler titles = Add<OtherTitlesMenuTumbler>(menu, m =>
		{
			m._gameObjectsToDeActivateOnShow = new[] { button };
			m._scrollSeconds = 0.5f;
			m._liteFilter = new[] { "thisgame" };
		});
		menu.SetActiveRecursively(false);

		Add<ActivationButton>(button, b =>
		{
			b._gameObjectsToActivate = new[] { menu };
			b._toggleIndividually = true;
		});
		Add<OtherTitlesManagedLoader>(Obj("OtherTitlesLoader"), l =>
		{
			l._objToShowWhenLoaded = button;
			l._objHorizAlign_Offset = -1f;
			l._objHiddenPosOffset = new Vector3(3f, 0f, 0f);
			l._otherTitlesMenu = titles;
			l._animateSecs = 0.5f;
			l._spotLightIcon = spotlight;
		});
	}
}
