/*
 * Popup that shows one shop item's name, description, price and thumbnail, and lets the player buy
 * it. Initialize must run before Show, because Show reads the bought state stored by Initialize.
 * Initialize fills the texts and swaps in the item's thumbnail prefab. Show slides the dialog in
 * from _outsidePosition, hides the shop and the listed objects, and fits the thumbnail camera to
 * the screen. Back, Escape and Buy all close the popup through ClickedBack, which restores the
 * objects and the shop. Buy first forwards the item id to the shop.
 */
using UnityEngine;

public class ShopItemPopupMenu : MonoBehaviour
{
    public delegate void OnBuyPressed(ShopMenuItemMessage msg);

    public ShopMenu _shopMenu;
    public Transform _dialog;
    public GameObject[] _gameObjectsToDeActivateOnShow;
    public OnBuyPressed OnBuy;
    public BuyCoinsMenu _buyCoinsMenu;
    public GameObject _thumbNail;
    public Camera _thumbnailCamera;

    public Rect _thumbnailCameraViewport;

    //stuff we put on screen
    public float _scrollScale = 10f;
    public float _outsidePosition = 15;


    Vector3 _positionOnStart;
    ShopMenuItemMessage _currentItemData = ShopMenuItemMessage.Invalid();
    /// <summary>
    /// These references are static, so all instances share them. The first instance to find them
    /// fills them, and later instances reuse them without searching their own dialog.
    /// </summary>
    private static GameObject _btnBuy = null;
    private static TextMesh _txtName = null;
    private static TextMesh _txtDesc = null;
    private static EasySprite _boughtOverlaySprite = null;
    private static TextMesh _boughtOverlayCaption = null;
    
    public Color _freeColor = Color.green;
    public Color _toExpensiveColor = Color.red;
    // --------------------------------------
    private bool _hasInitComponents = false;
	
    void Start()
    {
        InitComponents();

        // The dialog's starting position is recorded here so Close can put it back.
        _positionOnStart = _dialog.transform.position;
        gameObject.SetActiveRecursively(false);
    }

    void InitComponents()
    {
        if (_hasInitComponents)
            return;

        if (_btnBuy == null)
        {
			
            _btnBuy = _dialog.transform.FindChild("btnBuy").gameObject;
        }

        if (_btnBuy == null)
        {
            Debug.LogError("Could not find gameObject named \"btnBuy\" as child of dialog ! Something is wrong with the prefab !");
            return;
        }

        if (_txtName == null)
        {
            _txtName = _dialog.transform.FindChild("txtName").gameObject.GetComponent<TextMesh>();
        }

        if (_txtName == null)
        {
            Debug.LogError("Could not find gameObject named \"txtName\" as child of dialog, or it was not a TextMesh ! Something is wrong with the prefab !");
            return;
        }

        if (_txtDesc == null)
        {
            _txtDesc = _dialog.transform.FindChild("txtDesc").gameObject.GetComponent<TextMesh>();
        }

        if (_txtDesc == null)
        {
            Debug.LogError("Could not find gameObject named \"txtDesc\" as child of dialog, or it was not a TextMesh ! Something is wrong with the prefab !");
            return;
        }

        if (_thumbNail == null)
        {
            _thumbNail = _dialog.transform.FindChild("thumbNail").gameObject;
        }

        if (_thumbNail == null)
        {
            Debug.LogError("Could not find gameObject named \"thumbNail\" as child of dialog, or it was not a EasySprite ! Something is wrong with the prefab !");
            return;
        }

        if (_boughtOverlaySprite == null)
        {
            _boughtOverlaySprite = _dialog.transform.FindChild("boughtOverlay").GetComponent<EasySprite>();
        }

        if (_boughtOverlaySprite == null)
        {
            Debug.LogError("Could not find gameObject named \"boughtOverlay\" as child of thumbNail, or it was not a EasySprite ! Something is wrong with the prefab !");
            return;
        }


        if (_boughtOverlayCaption == null)
        {
            _boughtOverlayCaption = _dialog.transform.FindChild("boughtOverlay/Caption").GetComponent<TextMesh>();
        }

        if (_boughtOverlayCaption == null)
        {
            Debug.LogError("Could not find gameObject named \"Caption\" as child of boughtOverlay, or it was not a TextMesh ! Something is wrong with the prefab !");
            return;
        }

        _hasInitComponents = true;
    }

    public void Initialize(ShopMenuItemMessage data)
    {
        
        InitComponents();

        _currentItemData = data;
        bool hasBought = _currentItemData.IsBought;

        // The buy button is hidden once the item is bought, and the bought overlay is shown
        // instead.
        _btnBuy.SetActiveRecursively(!hasBought);

        string priceText = _shopMenu.GetPriceText(data.Id);

        // Since it is buyable with real money we do not show any price, just "Buy"
        if (string.IsNullOrEmpty(priceText))
            priceText = "Buy";
        
        Transform trans = _btnBuy.transform.FindChild("Caption");

        TextMesh caption = trans.GetComponent<TextMesh>();

        caption.text = priceText;

        _txtName.text = _currentItemData.Name;
        _txtDesc.text = _currentItemData.Description;

        bool found = false;

        // Every thumbnail child whose name differs from data.Thumbnail is destroyed, and a
        // matching child is kept. Destroy is deferred to the end of the frame, so the enumeration
        // is not disturbed.
        foreach (Transform t in _thumbNail.transform)
        {
            if (t.name != data.Thumbnail)
            {
                Destroy(t.gameObject);
            }
            else
            {
                found = true;
            }
        }

        // Instantiate predefined thumbail
        if (found == false)
        {
            // The prefab comes from the Resources folder. For example, a Thumbnail of "Hat" loads
            // "ShopThumbnails/Hat".
            GameObject thumbnail = Resources.Load("ShopThumbnails/" + data.Thumbnail, typeof(GameObject)) as GameObject;

            if (thumbnail == null)
            {
                Debug.LogError("Invalid thumbnail given in popup call for: " + data.Name);
            }
            else
            {
                string prefabName = thumbnail.name;

                thumbnail = Instantiate(thumbnail) as GameObject;
                thumbnail.transform.position = _thumbNail.transform.position;
                thumbnail.transform.parent = _thumbNail.transform;
                // Instantiate names the copy with a "(Clone)" suffix. Restoring the prefab name
                // lets the name check above keep this thumbnail when the same item is opened
                // again.
                thumbnail.name = prefabName;
                
                SpriteLoader.sortDrawingOrder(true);
            }
        }

        _boughtOverlayCaption.gameObject.SetActiveRecursively(hasBought);
        _boughtOverlaySprite.gameObject.SetActiveRecursively(hasBought);
    }
    // -------------------------------------

    public void Show()
    {
        // The dialog starts at y = _outsidePosition, and Update eases it toward 0.
        Vector3 pos = _dialog.position;
        pos.y = _outsidePosition;
        _dialog.position = pos;

        enabled = true;

        gameObject.SetActiveRecursively(true);
        foreach (GameObject go in _gameObjectsToDeActivateOnShow)
            go.SetActiveRecursively(false);

        if(_shopMenu != null)
            _shopMenu.Hide();


        // The bought state is reapplied from the data set by the last Initialize. After Close,
        // that data is invalid until Initialize runs again.
        bool hasBought = _currentItemData.IsBought;

        _btnBuy.SetActiveRecursively(!hasBought);

        _boughtOverlayCaption.gameObject.SetActiveRecursively(hasBought);
        _boughtOverlaySprite.gameObject.SetActiveRecursively(hasBought);

        SetThumbnailSize();
    }

    private void SetThumbnailSize()
    {
        // On a 16:9 screen the ratio is about 1.78. A viewport x of 0.2 gives newX = 0.5 - 0.1125
        // = 0.3875, and the width is divided by the same ratio.
        float ratio = Screen.width / (float)Screen.height;        
        float newX = 0.5f - _thumbnailCameraViewport.x / ratio;
		
		_thumbnailCamera.rect = new Rect(newX, _thumbnailCameraViewport.y, _thumbnailCameraViewport.width / ratio, _thumbnailCameraViewport.height);
    }

    public void ClickedBack()
    {
        Close();

        foreach (GameObject go in _gameObjectsToDeActivateOnShow)
            go.SetActiveRecursively(true);
        
        if (_shopMenu != null)
            _shopMenu.Show();
    }

    void Close()
    {
        // Resetting the data means a later Show without a new Initialize reads the invalid item.
        _currentItemData = ShopMenuItemMessage.Invalid();

        _dialog.transform.position = _positionOnStart;

        gameObject.SetActiveRecursively(false);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            ClickedBack();
        else
        {
            Vector3 pos = _dialog.position;
            // Each frame covers the fraction deltaTime times _scrollScale of the remaining
            // distance. For example, y = 15 with a delta of 0.02 and scale 10 moves to 12.
            pos.y += (0f - pos.y) * RealTime.deltaTime * _scrollScale;      
            _dialog.position = pos;
        }
    }

    public void ClickedBuy()
    {
        // The purchase is sent by item id, and then the popup closes the same way as the Back
        // button.
        _shopMenu.OnBuy(_currentItemData.Id);

        ClickedBack();
    }
}
