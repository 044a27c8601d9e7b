/*
 * A LevelObject that draws a level's static visuals and steps through its help screens. On Start
 * it resets its own transform, sets the camera background, places six attribute sprites at
 * positions picked by a level-seeded random generator, and replaces the renderer of every object
 * tagged "Solid" with a background sprite it owns. OnDestroy removes those sprites from the sprite
 * manager. Help screens come from a "|"-separated help attribute read in setOtherAttributes.
 * showHelp loads the current screen from Resources, and closing it moves on to the next until the
 * last, which calls the OnHelpScreenClosed callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelGraphics : LevelObject
{
    public Vector2 _upperLeftPosition;//Specified in block-world pos based on 1fx1f block sizes

    public string _solidSprite;
    public string _attributeSprite;
    public string _helpScreen;

    private Sprite[] _sprites;
    private Sprite _levelShadows;

    private HelpScreen activeHelpScreen;
    private Action _onHelpScreenClosed;

    private string[] _helpScreens;
    private int _currentHelpScreen;

    public Color _backgroundColor = new Color(0, 0, 1);
    
    public override void Awake()
    {
        base.Awake();
        BackgroundObject._drawLayer = -10;
    }

    public override void Start()
    {
        base.Start();

        //Proper scale and center
        transform.localScale = Vector3.one;
        transform.position = Vector3.zero;

        //Adjust background
        Camera.main.backgroundColor = _backgroundColor;

        GameObject[] blocks = GameObject.FindGameObjectsWithTag("Solid");
        // The first six slots hold the attribute sprites that createAttributes writes at indices 0
        // to 5. The remaining slots hold one background sprite per Solid block, starting at index
        // 6.
        _sprites = new Sprite[blocks.Length + 6]; //6 attributes to be made
        
        //Predraw attribute boxes
        createAttributes(6);

        //Predraw background bricks
        int addBlocksStart = 6;
        for (int i = 0; i < blocks.Length; ++i)
        {
            GameObject go = blocks[i];
            Transform t = go.transform;

            // Each sprite takes the block's scale and is offset to the block's world position, so
            // it covers the block that is about to stop rendering.
            Sprite s = SpriteLoader.addSprite(_solidSprite, gameObject, false, t.localScale.x, t.localScale.y, (int)SpriteLayer.BACKGROUND, false, 0);
            s.drawLayer = 100;
            s.SetOffset(t.position);

            _sprites[addBlocksStart + i] = s;

            //Disable them from rendering, leaving it to this script.
            go.renderer.enabled = false;
        }
    }
    
    private void Outline(Transform t)
    {
        float o = 0.1f;
        Sprite backdrop = SpriteLoader.addSprite(
            "solidWhite",
            gameObject,
            false,
            t.localScale.x + (o / t.localScale.x),
            t.localScale.y + (o / t.localScale.y),
            (int)SpriteLayer.BACKGROUND,
            false,
            0);
        backdrop.drawLayer = 99;
        backdrop.SetColor(Color.black);
        backdrop.SetOffset(t.position);
    }

    private void createAttributes(int amount)
    {
        int w = 13;
        int h = 8;
        float s = 1f;
        // The candidates form a frame around a 13 by 10 area. With an upper-left of (0,0),
        // bottomRight is (13,-10): the top and bottom rows span x 0 to 12 at y 0 and y -10, and
        // the left and right columns span y 0 to -7 at x 0 and x 13.
        Vector2 bottomRight = _upperLeftPosition + new Vector2(w*s, -(h+2)*s);
        List<Vector2> availablePositions = new List<Vector2>();
        for (int x = 0; x < w; x++)
        {
            availablePositions.Add(new Vector2(_upperLeftPosition.x + x * s, _upperLeftPosition.y));
            availablePositions.Add(new Vector2(_upperLeftPosition.x + x * s, bottomRight.y));
        }
        for (int y = 0; y < h; y++)
        {
            availablePositions.Add(new Vector2(_upperLeftPosition.x, _upperLeftPosition.y - y * s));
            availablePositions.Add(new Vector2(bottomRight.x, _upperLeftPosition.y - y * s));
        }
        
        //In-level blocks can also be created, but colliders _could_ be in the way in some rare circumstances...
        LevelObject[] levelObjects = FindObjectsOfType(typeof(LevelObject)) as LevelObject[];
        // Each Solid LevelObject at least 1 by 1 in size adds the centre of every 1-unit cell
        // inside it. For example, a block at (5,5) with scale 3 by 2 gives x 4, 5, 6 and y 4.5,
        // 5.5, which is six positions.
        foreach (LevelObject o in levelObjects)
        {
            if (o.CompareTag("Solid"))
            {
                Transform t = o.transform;
                if (t.localScale.x < s || t.localScale.y < s) //Don't do small blocks for now...
                {
                    continue;
                }
                float x0 = t.position.x - t.localScale.x * 0.5f + s*0.5f;
                float x1 = x0 + t.localScale.x - s;
                float y0 = t.position.y - t.localScale.y*0.5f + s*0.5f;
                float y1 = y0 + t.localScale.y - s;
                for (float x = x0; x <= x1; x += s)
                {
                    for (float y = y0; y <= y1; y += s)
                    {
                        availablePositions.Add(new Vector2(x,y));
                    }
                }
            }
        }
        
        //Seed with the level so the attributes keep their positions
        UnityEngine.Random.seed = LevelUpdater.currentLevel;
        // Seeding sets Unity's global generator, so the same level always picks the same cells.
        // Random calls made elsewhere after this also follow that level's sequence.
        for (int i = 0; i < amount; i++)
        {
            // The int overload of Range excludes the maximum, so the index is always valid.
            // Removing each chosen entry keeps that entry from being picked twice.
            int randIndex = UnityEngine.Random.Range(0, availablePositions.Count);
            Vector2 pos = availablePositions[randIndex];
            
            //Create attribute sprite
            Sprite sprite = SpriteLoader.addSprite(_attributeSprite, gameObject, false, 1, 1, (int)SpriteLayer.BACKGROUND, false, 0);
            // Layer 105 draws attribute sprites above the block sprites on layer 100.
            sprite.drawLayer = 50 + 5 + 50;
            sprite.SetOffset(pos);
            _sprites[i] = sprite;

            //Remove chosen position
            availablePositions.RemoveAt(randIndex);
        }
    }
    
    public void OnDestroy()
    {
        // _sprites stays null if Start never ran, and slots can be null if Start stopped part way.
        if (_sprites != null)
        {
            //Destroy all sprites added to the sprite manager.
            foreach (Sprite s in _sprites)
            {
                if (s != null)
                {
                    s.manager.RemoveSprite(s);
                }
            }
        }
    }

    public bool showNextHelp()
    {
        if (activeHelpScreen != null)
        {
            // Clearing the callback before destroying the screen keeps HelpScreenDestroyed from
            // also advancing to the next screen.
            activeHelpScreen.OnDestroy = null;
            UnityEngine.Object.Destroy(activeHelpScreen.gameObject);
        }

        // The post-increment compares the old index and then advances it. With three screens and
        // index 1, the check 1 < 2 passes and the third screen shows. At index 2, the check 2 < 2
        // fails, and the index, now 3, is reset to 0 and false is returned.
        if (_currentHelpScreen++ < _helpScreens.Length-1)
        {
            return showHelp();
        }
        else
        {
            _currentHelpScreen = 0;
            return false;
        }
    }

    public bool showHelp()
    {
        // _helpScreens is filled only by setOtherAttributes. With no help attribute it holds one
        // empty entry, so nothing is shown.
        string screenToShow = _helpScreens[_currentHelpScreen];
        if (string.IsNullOrEmpty(screenToShow))
        {
            return false;
        }

        GameObject screen = Resources.Load(string.Format("HelpScreens/{0}",screenToShow), typeof(GameObject)) as GameObject;
        if (screen == null)
        {
            Debug.LogError(string.Format("Invalid help screen resource name supplied: {0}", screenToShow));
            return false;
        }

        // The name and layers are set on the loaded prefab before it is instantiated, so the copy
        // inherits them. Only direct children get the GUI layer, not deeper descendants.
        screen.name = string.Format("HelpScreen_{0}", screenToShow).Trim();

        //Set all needed layers, including children
        int guiLayer = LayerMask.NameToLayer("GUI");
        screen.layer = guiLayer; //We assume prefab is a container and not an actual UI-piece.
        int childCount = screen.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            screen.transform.GetChild(i).gameObject.layer = guiLayer;
        }

        GameObject go = UnityEngine.Object.Instantiate(screen) as GameObject;
        activeHelpScreen = go.GetComponent<HelpScreen>();
        // Destroying the screen calls HelpScreenDestroyed, which chains to the next screen.
        activeHelpScreen.OnDestroy = HelpScreenDestroyed;

        return true;
    }

    /// <summary>
    /// Setting the callback while a screen is open replaces that screen's chaining handler. Closing
    /// it then calls the callback directly instead of advancing. Screens opened later by showHelp
    /// get the chaining handler again.
    /// </summary>
    public Action OnHelpScreenClosed
    {
        set
        {
            _onHelpScreenClosed = value;
            if (activeHelpScreen != null)
            {
                activeHelpScreen.OnDestroy = _onHelpScreenClosed;
            }
        }
    }

    private void HelpScreenDestroyed()
    {
        // Screens after the current one are shown in turn. After the last one, the stored callback
        // runs if one was set.
        if (_currentHelpScreen < _helpScreens.Length - 1)
        {
            activeHelpScreen.OnDestroy = null;
            _currentHelpScreen++;
            showHelp();
        }
        else
        {
            if (_onHelpScreenClosed != null)
            {
                _onHelpScreenClosed();
            }
        }
    }

    public override string getOtherAttributes()
    {
        int l = 3;
        // The help entry is written only when the help string is not empty.
        if (_helpScreen.Length > 0)
        {
            l = 4;
        }
        string[] inames = new string[l];
        string[] ivalues = new string[l];
        inames[0] = "backgroundColor";
        ivalues[0] = _backgroundColor.ToString();

        inames[1] = "solidSprite";
        ivalues[1] = _solidSprite;

        inames[2] = "attributeSprite";
        ivalues[2] = _attributeSprite;

        if (l == 4)
        {
            inames[3] = "help";
            ivalues[3] = _helpScreen;
        }
        return getParsedOtherAttributes(inames, ivalues);
    }

    protected override void setOtherAttributes(Hashtable attributes)
    {
        // The colour is applied to the camera at load as well as in Start.
        _backgroundColor = Util.StringUtils.StringToColor(attributes["backgroundColor"] as string);

        //Adjust background
        Camera.main.backgroundColor = _backgroundColor;

        _solidSprite = attributes["solidSprite"] as string;

        _attributeSprite = attributes["attributeSprite"] as string;
        
        _currentHelpScreen = 0;

        if (attributes.ContainsKey("help"))
        {
            _helpScreen = attributes["help"] as string;
            _helpScreen = _helpScreen.Trim();
            // For example, "intro | controls" splits into "intro" and "controls" after each piece
            // is trimmed.
            if (_helpScreen.Contains("|"))
            {
                _helpScreens = _helpScreen.Split('|');
                string s = string.Empty;
                for (int i = 0; i < _helpScreens.Length; i++)
                {
                    s = _helpScreens[i];
                    _helpScreens[i] = s.Replace("|", string.Empty).Trim();
                }
            }
            else
            {
                _helpScreens = new string[] { _helpScreen };
            }
        }
        else
        {
            //No help attribute, so default to no help-screen.
            _helpScreens = new string[] { string.Empty };
        }
    }
}
