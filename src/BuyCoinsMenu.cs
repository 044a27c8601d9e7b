/*
 * Full-screen coin-purchase menu that swaps places with the shop menu. Show hides the shop,
 * activates this menu and deactivates the listed objects. Hide reverses those steps, and the
 * Escape key calls Hide through ClickedBack. The two purchase handlers pass straight through to
 * the shop menu.
 */
using UnityEngine;

public class BuyCoinsMenu : MonoBehaviour
{
    public GameObject[] _gameObjectsToDeActivateOnShow;
    public ShopMenu _shopMenu;

    void Start()
    {
        // Starts hidden, so it appears only after a Show call.
        gameObject.SetActiveRecursively(false);
    }

    public void Show()
    {
        _shopMenu.Hide();
        gameObject.SetActiveRecursively(true);
        foreach (GameObject go in _gameObjectsToDeActivateOnShow)
            go.SetActiveRecursively(false);
 
		// Re-sorts drawing order once the menu's sprites are active.
		SpriteLoader.sortDrawingOrder();
    }

    public void Hide()
    {

		
        gameObject.SetActiveRecursively(false);
        foreach (GameObject go in _gameObjectsToDeActivateOnShow)
            go.SetActiveRecursively(true);

        _shopMenu.Show();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            ClickedBack();
    }

    void ClickedBack()
    {
        Hide();
    }

    // ----- Safe methods to be sent to ButtonClickbler
    void OnBuyCoinsSmall()
    {
        _shopMenu.OnBuyCoinsSmall();
    }

    void OnBuyCoinsBig()
    {
        _shopMenu.OnBuyCoinsBig();
    }

}
