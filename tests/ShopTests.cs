// The shop: the floors for sale with their popup, buying through the billing stand-in (unpaid for a
// player; paid only here, from test code), restore, the coins menu and the way back to the menu.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test that runs the shop starts from a folder made by Harness.NewDataFolder or from
/// Harness.FreshEngine, and the shop's state is read back through the show dumps, the prefs file or
/// the engine's live objects.
/// </summary>
public class ShopTests
{
	[Fact]
	public void APlayerSeesTheFloorsForSaleButBuysNothing()
	{
		string data = Harness.NewDataFolder();
		// The script takes five show dumps: the shop as it opens, the floor2 popup, the result of
		// Buy, the result of the item reached after RightButton, and the result of the small coin
		// buy. Back and BackButton then lead to the menu scene.
		string output = Harness.Play(data, "--scene shop",
			"wait 1", "show",
			"click floor2", "wait 1", "show", "click btnBuy", "wait 0.1", "show", "wait 2",
			"click RightButton", "wait 1", "click ShopItem(Clone)", "wait 0.1", "show", "wait 4",
			"click MoreCoinsButton", "wait 0.5", "click BuySmall", "wait 0.1", "show", "wait 2", "click Back", "wait 0.5",
			"click BackButton", "wait 1");
		// Each show dump starts with the main camera line, so shows[0] is the text before the
		// first dump and shows[1] to shows[5] are the five dumps in order.
		string[] shows = output.Split("Main Camera (");

		// The first page must list these five floors, while liteFloor1 is not on sale and no floor
		// is marked bought yet.
		foreach (string floor in new[] { "floor1", "floor2", "floor3", "altfloor1", "dangerzonefloor" })
			Assert.Contains("Shop/Pages/" + floor + "/icon", shows[1]);
		Assert.DoesNotContain("liteFloor1", shows[1]);
		Assert.DoesNotContain("boughtOverlay", shows[1]);
		Assert.Contains("txtName (2.5, 2) text=\"Fire in\\nda house\"", shows[2]);
		Assert.Contains("thumbNail/Retro (-3, 0.5) sprite=thumbRetro", shows[2]);
		Assert.Contains("btnBuy/Caption (3, -2.5) text=\"Buy\"", shows[2]);
		Assert.DoesNotContain("boughtOverlay", shows[2]);
		Assert.Contains("WaitDialog/Caption (0, 3) text=\"Cancelled\"", shows[3]);
		Assert.Contains("WaitDialog/Caption (0, 3) text=\"Restore\\ncomplete!\"", shows[4]);
		Assert.Contains("WaitDialog/Caption (0, 3) text=\"Cancelled\"", shows[5]);
		Assert.Contains("BuyCoins/txtSmallCoin (-2.5, -1.5) text=\"Buy 100 \"", shows[5]);
		Assert.Contains("\nscene menu\n", output.Replace("\r", ""));
		Assert.DoesNotContain("Exception", output);
		Assert.DoesNotContain("Shop/Pages/floor2/boughtOverlay", output);
		// This passes when the prefs file does not exist, or when it exists but does not name
		// floor2.
		Assert.False(File.Exists(Path.Combine(data, "PlayerPrefs.txt")) && Harness.PrefsFile(data).Contains("floor2"));
	}

	[Fact]
	public void APaidPurchaseSavesTheFloorMarksItBoughtAndListsIt()
	{
		string data = Harness.NewDataFolder();
		var output = new StringWriter();
		// paid is static, so the finally block sets it back; otherwise tests run later would see
		// every purchase succeed.
		IABAndroid.paid = true;
		try
		{
			var host = new Host(output, data, null);
			LevelCollectionManager.Instance.ReloadCollections();
			host.Start("shop");
			foreach (string command in new[] { "wait 1", "click floor2", "wait 1", "click btnBuy", "wait 0.5" })
				host.Execute(command);

			Assert.Contains("s\tnonStandardCollections\tfloor2\n", Harness.PrefsFile(data));
			Assert.True(Live("Shop/Pages/floor2/boughtOverlay"));
			Assert.False(Live("Shop/Pages/floor1/boughtOverlay"));
			host.Execute("click floor2");
			host.Execute("wait 1");
			Assert.True(Live("ItemPopup/Dialog/boughtOverlay"));
			Assert.False(Live("ItemPopup/Dialog/btnBuy"));
			// Reloading the prefs and the collections from disk shows that the purchase was saved:
			// the loaded floors become liteFloor1 followed by floor2.
			PreviewLabs.PlayerPrefs.Reload();
			LevelCollectionManager.Instance.ReloadCollections();
			Assert.Equal(new[] { "liteFloor1", "floor2" }, LevelCollectionManager.Instance.GetLoadedFloors().Select(f => f.fileName));
			Assert.DoesNotContain("Exception", output.ToString());

			Engine.LoadScene("menu"); // the shop left
			// The field is non-public, so it is read by reflection; a null delegate means no
			// handler is left subscribed.
			Assert.Null(typeof(IABAndroidManager).GetField("purchaseSucceededEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)); // the left shop is bound to no billing event
		}
		finally
		{
			IABAndroid.paid = false;
		}
	}

	[Fact]
	public void TheRestoreItemHasAPageWhenTheFloorsFillThePages()
	{
		var host = new Host(new StringWriter(), Harness.NewDataFolder(), null);
		// With five items per page, the five floors fill the first page, so the restore item goes
		// onto a second page and pageCount must be 2.
		Harness.StartWith(host, "shop", () => ((ShopMenu)Object.FindObjectOfType(typeof(ShopMenu)))._itemsPerPage = 5);
		host.Execute("wait 1");
		Assert.Equal(2, ((ShopMenu)Object.FindObjectOfType(typeof(ShopMenu))).pageCount);
	}

	[Fact]
	public void ARestoreButtonWithoutABoughtOverlaySetsUpItsIcon()
	{
		Harness.FreshEngine();
		var button = new GameObject("Restore");
		var icon = new GameObject("icon").AddComponent<EasySprite>();
		icon.transform.parent = button.transform;
		var restorer = button.AddComponent<ShopMenuItem_Restorer>();
		restorer.IconSpriteName = "shopRestorePurchases";
		// The button has an icon child but no boughtOverlay child, and init must still set the
		// icon's sprite name.
		restorer.init();
		Assert.Equal("shopRestorePurchases", icon._spriteName);
	}

	[Fact]
	public void AFloorListedAgainIsRenamedWithTheNextDuplicateNumber()
	{
		string name = "floor2";
		var names = new string[3];
		for (int i = 0; i < 3; i++)
		{
			// Each call appends the marker with the next number instead of adding a second marker:
			// floor2 becomes floor2_duplicate_1, then floor2_duplicate_2, then floor2_duplicate_3.
			Util.StringUtils.AddToString(ref name, "_duplicate_"); // as ShopMenu.setupPages names each repeat of a file
			names[i] = name;
		}
		Assert.Equal(new[] { "floor2_duplicate_1", "floor2_duplicate_2", "floor2_duplicate_3" }, names);
	}

	/// <summary>
	/// Live compares each live object's full path, so an object with the same name under a
	/// different parent does not count.
	/// </summary>
	static bool Live(string path) { return Engine.LiveObjects.Any(g => Engine.PathOf(g) == path); }
}
