/*
 * Builds levels from XML and writes the scene back into the same XML shape. A table of prefabs,
 * indexed by each LevelObjectType's numeric value, is filled from the inspector arrays in Awake,
 * or from asset paths the first time a prefab is looked up. A load first saves game state and
 * parses XML from GeneratedLevels or from a file. It then destroys the current LevelObjects and
 * instantiates one prefab for each <Object> element with a known type, applying its position,
 * scale, mass, rotation and sprite attributes. In play mode it then joins hinges and motors to
 * blocks and broadcasts LEVEL_LOADED_EVENT, while getLevelXmlString serialises the scene's
 * LevelObjects back into the format createObjects reads.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System;
using System.Globalization;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Stores the level's music choice.
    /// </summary>
    public static string _currentLevelMusic = "default";

    /// <summary>
    /// Folder prepended directly to the name when loadLevel reads from disk instead of
    /// GeneratedLevels, so a name like "sub/a.xml" resolves under it.
    /// </summary>
    private const string _LevelsPath =  "Assets/Levels/";
    /// <summary>
    /// Prefix for setupPrefabsFromFile, giving paths such as
    /// "Assets/_LevelObjects/_Graphics/Wallpaper.prefab".
    /// </summary>
    private static string _PrefabPath = "Assets/_LevelObjects/";
    /// <summary>
    /// Document of the most recent load, replaced on every load and read by createObjects.
    /// </summary>
    private static XmlDocument _levelXml;
    /// <summary>
    /// Prefab per LevelObjectType, indexed by the enum's numeric value and shared by all
    /// LevelLoader instances; null or empty triggers the lazy fill from files.
    /// </summary>
    private static Transform[] _prefabByType;

    public string _levelFileName;
    /// <summary>
    /// Specify what LevelObjectType's exist in the game at the moment. If a LevelObjectType has prefabs that have to be instantiated from the LevelLoader this should be specified here.
    /// </summary>
    public LevelObjectType[] _typeIndices;
    /// <summary>
    /// Specify prefab Transforms used for instantiation. The array index/ordering corresponds to the one above (_typeIndices array must occupy indices 0..._typeIndices.Length-1 in numerical order). Less prefabs may be assigned than LevelObjectTypes.
    /// </summary>
    public Transform[] _prefabsForTypesIndices;

    /// <summary>
    /// Specify a level the LevelLoader should automatically load at startup.
    /// </summary>
    public static string _levelToLoad = string.Empty;

    /// <summary>
    /// Set at the start of a load, before parsing, so reloadLevel retries this name even when the
    /// parse failed. loadLevelAtPath stores only the file name, which reloadLevel then passes to
    /// loadLevel with loadFromGeneratedLevels left at true.
    /// </summary>
    private static string _lastLoadedLevel;
    /// <summary>
    /// The actual filename of the last loaded level. Can be null.
    /// </summary>
    public static string LastLoadedLevel
    {
        get
        {
            return _lastLoadedLevel;
        }
    }
    /// <summary>
    /// The filename of the LastLoadedLevel, NOT actual filename, but of member in GeneratedLevels class.
    /// </summary>
    public static string CurrentlyLoadedLevelFileName
    {
        // Assigned only after loadLevel has created the objects; loadLevelAtPath leaves it
        // unchanged.
        get;
        private set;
    }

    /// <summary>
    /// Runs before Start, so the prefab table and GeneratedLevels are ready before the startup
    /// load.
    /// </summary>
    public void Awake()
    {
        setupPrefabs(_typeIndices, _prefabsForTypesIndices);
        GeneratedLevels.init();
    }

    public void Start()
    {
        // An empty _levelToLoad skips the automatic load and leaves the scene as it is.
        if (!string.IsNullOrEmpty(_levelToLoad))
        {
            loadLevel(_levelToLoad);
        }
    }

    /// <summary>
    /// Fills _prefabByType from paired inspector arrays; entry i of typeIndices names the slot for
    /// prefab i.
    /// </summary>
    private static void setupPrefabs(LevelObjectType[] typeIndices, Transform[] prefabsForTypesIndices)
    {
        int l = typeIndices.Length;
        if (l != prefabsForTypesIndices.Length)
        {
            // A length mismatch is only logged; the loop still runs over typeIndices.Length.
            Debug.LogError("_typeIndices and _prefabsForTypes should be equal in length!");
        }
        _prefabByType = new Transform[l];
        for (int i = 0; i < l; i++)
        {
            // An enum's GetHashCode is its underlying value, so HINGE gives 6 and its prefab goes
            // into slot 6; the array is only typeIndices.Length long, so types must be
            // 0..Length-1.
            int index = typeIndices[i].GetHashCode();
            _prefabByType[index] = prefabsForTypesIndices[i];
        }
    }
    /// <summary>
    /// Fallback when no inspector table exists; maps each type to a prefab file under _PrefabPath.
    /// </summary>
    private static void setupPrefabsFromFile()
    {
        Hashtable _dict = new Hashtable();
        _dict.Add(LevelObjectType.BLOCK, "Block.prefab");
        _dict.Add(LevelObjectType.DAMSEL, "Damsel.prefab");
        _dict.Add(LevelObjectType.PLAYER, "Player.prefab");
        _dict.Add(LevelObjectType.SOLID, "Solid.prefab");
        _dict.Add(LevelObjectType.TREASURE, "Treasure.prefab");
        _dict.Add(LevelObjectType.BREAKABLE, "Breakable.prefab");
        _dict.Add(LevelObjectType.HINGE, "Hinge.prefab");
        _dict.Add(LevelObjectType.FIRE, "Fire.prefab");
        _dict.Add(LevelObjectType.KEY, "Key.prefab");
        _dict.Add(LevelObjectType.CAGE, "Cage.prefab");
        _dict.Add(LevelObjectType.LEVEL_COLLISION_GRAPHICS, "_Graphics/LevelGraphics.prefab");
        _dict.Add(LevelObjectType.WALLPAPER, "_Graphics/Wallpaper.prefab");
        _dict.Add(LevelObjectType.LASER, "Laser.prefab");
        _dict.Add(LevelObjectType.PANEL_SWITCH, "PanelSwitch.prefab");
        _dict.Add(LevelObjectType.MOTOR, "Motor.prefab");
        _dict.Add(LevelObjectType.BUBBLE, "Bubble.prefab");
        _dict.Add(LevelObjectType.BACKGROUND_OBJECT, "_Graphics/BackgroundObject.prefab");

        // Only warns; types without an entry get no prefab.
        if (_dict.Count < Enum.GetNames(typeof(LevelObjectType)).Length)
        {
            Debug.LogWarning("setupPrefabsFromFile() does not have prefab files representing all LevelObjectTypes");
        }

        // Sized by the entry count. With all 17 enum values listed, the slots are 0..16, matching
        // each value's index.
        _prefabByType = new Transform[_dict.Count];
        foreach (LevelObjectType type in _dict.Keys)
        {
            int index = type.GetHashCode();
            // The "as" cast yields null if the asset is missing or not a Transform, leaving that
            // slot null.
            Transform prefab = Resources.LoadAssetAtPath(_PrefabPath + _dict[type], typeof(Transform)) as Transform;
            _prefabByType[index] = prefab;
        }
    }
    private static Transform getPrefabFromString(string typeAsString)
    {
        // Lazily builds the table when Awake never ran, for example for loads made outside play
        // mode.
        if (_prefabByType == null || _prefabByType.Length == 0)
        {
            setupPrefabsFromFile();
        }
        // Enum.Parse matches names case-sensitively and throws on unknown names; createObjects
        // filters those out with Enum.IsDefined first.
        LevelObjectType type = (LevelObjectType)(Enum.Parse(typeof(LevelObjectType), typeAsString));
        int index = type.GetHashCode();
        if (index >= _prefabByType.Length)
        {
            Debug.LogError(string.Format("The following prefab has not been provided to the LevelLoader: {0}", typeAsString));
        }
        return _prefabByType[index];
    }

    /// <summary>
    /// Reloads currently loaded level, if there is one.
    /// </summary>
    public static void reloadLevel()
    {
        // _lastLoadedLevel is null until some load has begun.
        if (_lastLoadedLevel == null)
        {
            Debug.LogError("Reloading level is not possible at this time!");
        }
        else
        {
            loadLevel(_lastLoadedLevel);
        }
    }
    /// <summary>
    /// Loads level from file path relative to Assets/Levels/ directory.
    /// </summary>
    /// <param name="levelFileName"></param>
    ///<param name="loadFromGeneratedLevels">A debug parameter; enables levels outside of build to be loaded at runtime.</param>
    public static void loadLevel(string levelFileName, bool loadFromGeneratedLevels = true)
    {
        // Saving happens before the name is checked, so even a rejected call writes the save.
        SaveSystem.saveToDisk();

        // Rejects names that are blank once ".xml" is removed, e.g. ".xml" or "  .xml";
        // "level1.xml" passes.
        if (string.IsNullOrEmpty(levelFileName) || string.IsNullOrEmpty(levelFileName.Replace(".xml", string.Empty).Trim()))
        {
            Debug.LogError(
                string.Format(
                "Error in LevelLoader::loadLevel( \"{0}\", loadFromGeneratedLevels = {1} )\nMessage: {2}",
                levelFileName, loadFromGeneratedLevels ? "TRUE" : "FALSE",
                "Invalid filename"
                ));
            return;
        }

        _lastLoadedLevel = levelFileName;
        _levelXml = new XmlDocument();
        if (loadFromGeneratedLevels)
        {
            try
            {
                // Errors from getLevelString or LoadXml are logged, and the return happens before
                // clearLevel, so the current scene stays intact.
                _levelXml.LoadXml(GeneratedLevels.getLevelString(levelFileName));
            }
            catch (Exception e)
            {
                Debug.LogError(
                string.Format(
                "Error in LevelLoader::loadLevel( \"{0}\", loadFromGeneratedLevels = {1} )\nMessage: {2}",
                levelFileName, loadFromGeneratedLevels ? "TRUE" : "FALSE",
                e.Message
                ));
                return;
            }
        }
        else
        {
            // Not wrapped in try; a read or parse error propagates to the caller, again before the
            // scene is cleared.
            _levelXml.Load(_LevelsPath + levelFileName);
        }
        // Old objects are removed immediately so that the FindObjectsOfType scan in attachHinges
        // sees only the new level.
        clearLevel();
        createObjects();

        CurrentlyLoadedLevelFileName = levelFileName;

        // Outside play mode loads complete without the broadcast.
        if (Application.isPlaying)
        {
            Messenger.Broadcast("LEVEL_LOADED_EVENT");
        }
    }
    /// <summary>
    /// Loads from any file path, with no save, no name check and no update to
    /// CurrentlyLoadedLevelFileName.
    /// </summary>
    public static void loadLevelAtPath(string path)
    {
        _lastLoadedLevel = System.IO.Path.GetFileName(path);
        _levelXml = new XmlDocument();
        _levelXml.Load(path);
        clearLevel();
        createObjects();

        if (Application.isPlaying)
        {
            Messenger.Broadcast("LEVEL_LOADED_EVENT");
        }
    }

    /// <summary>
    /// Applies _levelXml to the scene: sets the music name and par, then creates one object for
    /// each valid &lt;Object&gt;.
    /// </summary>
    private static void createObjects()
    {
        XmlNode musicNode = _levelXml.SelectSingleNode("Level/@music");
        // A missing or blank music attribute falls back to "default".
        if (musicNode == null || string.IsNullOrEmpty(musicNode.InnerText.Trim()))
        {
            _currentLevelMusic = "default";
        }
        else
        {
            _currentLevelMusic = musicNode.InnerText.Trim();
        }

        XmlNode parNode = _levelXml.SelectSingleNode("Level/@par");
        if (parNode == null || string.IsNullOrEmpty(parNode.InnerText.Trim()))
        {
            Debug.LogWarning("LevelLoader => Failed to load param \"par\" from <Level> node in " + _lastLoadedLevel + ", defaulting to 0 instead.");
            LevelUpdater.currentPar = 0;
        }
        else
        {
            int tempPar = 0;
            // "12" sets par 12; a non-numeric value such as "abc" silently sets 0, while a missing
            // attribute also logs a warning.
            if (int.TryParse(parNode.InnerText.Trim(), out tempPar))
            {
                LevelUpdater.currentPar = tempPar;
            }
            else
            {
                LevelUpdater.currentPar = 0;
            }
        }

        // Only <Object> elements that are direct children of the root <Level> are read.
        XmlNodeList levelObjectList = _levelXml.SelectNodes("Level/Object");
        foreach (XmlNode n in levelObjectList)
        {
            string type = n.SelectSingleNode("@type").InnerText;
            if (string.IsNullOrEmpty(type))
            {
                continue;
            }
            // Enum.IsDefined with a string matches exact names, so "HINGE" is accepted but "hinge"
            // or "6" is skipped.
            if (!Enum.IsDefined(typeof(LevelObjectType), type))
            {
                continue;
            }
            XmlNode X = n.SelectSingleNode("@X");
            XmlNode Y = n.SelectSingleNode("@Y");
            XmlNode ScaleX = n.SelectSingleNode("@SCALE_X");
            XmlNode ScaleY = n.SelectSingleNode("@SCALE_Y");
            XmlNode Mass = n.SelectSingleNode("@MASS");
            XmlNode SpriteName = n.SelectSingleNode("@SPRITE_NAME");
            XmlNode RotationZ = n.SelectSingleNode("@ROTATION_Z");
            XmlNode AttributeSpriteName = n.SelectSingleNode("@ATTRIBUTE_SPRITE_NAME");
            XmlNode BackgroundName = n.SelectSingleNode("@BACKGROUND_NAME");
            XmlNode OtherAttributes = n.SelectSingleNode("@OTHER");

            // The clone starts from the prefab's own transform; each attribute below overrides
            // just its component, and absent ones keep the prefab value.
            Transform instance = Instantiate(getPrefabFromString(type)) as Transform;
            Vector3 v3 = instance.position;

            if (X != null)
            {
                // Invariant culture makes "1.5" parse the same in every locale; malformed text
                // throws and ends the loop.
                v3.x = float.Parse(X.InnerText, CultureInfo.InvariantCulture);
            }
            if (Y != null)
            {
                v3.y = float.Parse(Y.InnerText, CultureInfo.InvariantCulture);
            }
            instance.position = v3;

            Vector3 v3s = instance.localScale;

            if (ScaleX != null)
            {
                v3s.x = float.Parse(ScaleX.InnerText, CultureInfo.InvariantCulture);
            }
            if (ScaleY != null)
            {
                v3s.y = float.Parse(ScaleY.InnerText, CultureInfo.InvariantCulture);
            }
            instance.localScale = v3s;

            if (Mass != null)
            {
                // MASS needs a Rigidbody on the prefab.
                instance.rigidbody.mass = float.Parse(Mass.InnerText, CultureInfo.InvariantCulture);
            }

            // Only Z is replaced; the prefab's X and Y rotation survive the Euler round trip.
            Vector3 euler = instance.rotation.eulerAngles;

            if (RotationZ != null)
            {
                euler.z = float.Parse(RotationZ.InnerText, CultureInfo.InvariantCulture);
            }
            instance.rotation = Quaternion.Euler(euler);

            // Sprite, background and OTHER values are forwarded to the object's storer components
            // or its override of setOtherAttributes.
            LevelObject lo = instance.GetComponent(typeof(LevelObject)) as LevelObject;

            if (SpriteName != null)
            {
                lo.setAttribute_SPRITE_NAME(SpriteName.InnerText);
            }
            if (AttributeSpriteName != null)
            {
                lo.setAttribute_ATTRIBUTE_SPRITE_NAME(AttributeSpriteName.InnerText);
            }
            if (BackgroundName != null)
            {
                lo.setAttribute_BACKGROUND_NAME(BackgroundName.InnerText);
            }
            if (OtherAttributes != null)
            {
                lo.setOtherAttributes(OtherAttributes.InnerText);
            }
        }
        if (Application.isPlaying)
        {
            // Joints are added only in play mode, so loads outside play mode leave hinges and
            // motors unattached.
            attachHinges();
        }
    }

    /// <summary>
    /// Special case for HINGE LevelObjectType and any other LevelObjects which should be attached to the level.
    /// </summary>
    public static void attachHinges()
    {
        // For each HINGE or MOTOR, finds the object directly behind it along Z and joins it there
        // with a HingeJoint; hinges with nothing suitable behind them are destroyed.
        LevelObject[] lolist = FindObjectsOfType(typeof(LevelObject)) as LevelObject[];
        if (lolist == null || lolist.Length == 0)
        {
            Debug.LogWarning("LevelLoader::attachHinges() found no LevelObjects in the scene !");
            return;
        }
        for (int i = 0; i < lolist.Length; i++)
        {
            LevelObject lo = lolist[i];
            if (lo._type == LevelObjectType.HINGE || lo._type == LevelObjectType.MOTOR)
            {
                RaycastHit hit;
                // The ray starts 1.5 units toward -Z and runs 2 units toward +Z, so for a hinge at
                // z=0 it covers z -1.5 to +0.5.
                Vector3 rayOrigin = lo.transform.position - Vector3.forward * 1.5f;
                int guiLayerIndex = LayerMask.NameToLayer("GUI");
                int layerMask = 1 << guiLayerIndex;
                // Inverting the single-bit mask selects every layer except GUI.
                layerMask = ~layerMask;
                if (Physics.Raycast(rayOrigin, Vector3.forward, out hit, 2f, layerMask))
                {
                    LevelObject hinged = hit.transform.gameObject.GetComponent(typeof(LevelObject)) as LevelObject;
                    if (hinged._type == LevelObjectType.BLOCK || hinged._type == LevelObjectType.BREAKABLE)
                    {
                        // High angular drag damps free spinning around the joint.
                        hinged.rigidbody.angularDrag = 7f;
                        HingeJoint hj = hinged.gameObject.AddComponent(typeof(HingeJoint)) as HingeJoint;
                        // A Z axis keeps rotation in the level's XY plane.
                        hj.axis = Vector3.forward;
                        // The hinge's world position is converted into the block's local space,
                        // and z is zeroed so the pivot lies in the block's plane.
                        Vector3 anchor = hinged.transform.InverseTransformPoint(lo.transform.position);
                        hj.anchor = new Vector3(anchor.x, anchor.y, 0);
                        if (lo._type == LevelObjectType.MOTOR)
                        {
                            Motor m = lo.GetComponent<Motor>();
                            // The motor keeps the joint it drives.
                            m.hinge = hj;
                        }
                        if (hinged._type == LevelObjectType.BREAKABLE)
                        {
                            Breakable breakable = hinged.GetComponent<Breakable>();
                            breakable.attachHinge(lo.gameObject);
                        }
                    }
                    else
                    {
                        // Anything other than a BLOCK or BREAKABLE behind the hinge means it is
                        // removed; Destroy takes effect at the end of the frame.
                        Destroy(lo.gameObject);
                    }
                }
                else
                {
                    Destroy(lo.gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Removes all LevelObjects in the scene and deactivates all cached particles.
    /// </summary>
    public static void clearLevel()
    {
        // DestroyImmediate is needed because Destroy is deferred, so a later FindObjectsOfType in
        // the same load would still return the old objects.
        LevelObject[] lolist = FindObjectsOfType(typeof(LevelObject)) as LevelObject[];
        if (lolist != null && lolist.Length > 0)
        {
            for (int i = 0; i < lolist.Length; i++)
            {
                if (lolist[i].gameObject != null)
                {
                    DestroyImmediate(lolist[i].gameObject);
                }
            }
        }

        // Cached particles are only deactivated, so they remain in the scene.
        CachedParticle[] cachedParticles = FindObjectsOfType(typeof(CachedParticle)) as CachedParticle[];
        if (cachedParticles != null && cachedParticles.Length > 0)
        {
            for (int i = 0; i < cachedParticles.Length; i++)
            {
                if (cachedParticles[i].gameObject != null)
                {
                    cachedParticles[i].gameObject.SetActiveRecursively(false);
                }
            }
        }
    }

    /// <summary>
    /// Serialises every LevelObject in the scene; createObjects reads the result back.
    /// </summary>
    public static string getLevelXmlString(int par = -1)
    {        
        System.Text.StringBuilder buff = new System.Text.StringBuilder();
        string parStr = string.Empty;
        // A negative par omits the attribute, e.g. par 3 gives "<Level music='default' par='3'>"
        // and -1 gives "<Level music='default' >".
        if (par >= 0)
        {
            parStr = @"par='" + par.ToString() + @"'";
        }
        // Values are escaped because the attributes are delimited by single quotes.
        buff.AppendFormat(@"<Level music='{0}' {1}>", System.Security.SecurityElement.Escape(_currentLevelMusic), parStr);
        LevelObject[] lolist = FindObjectsOfType(typeof(LevelObject)) as LevelObject[];
        if (lolist == null || lolist.Length == 0)
        {
            Debug.LogWarning("LevelLoader::attachHinges() found no LevelObjects in the scene !");
            // With no objects the result is an empty string rather than a bare <Level> element.
            return string.Empty;
        }
        for (int i = 0; i < lolist.Length; i++)
        {
            LevelObject lo = lolist[i];

            // <Object type='type0' X='1' ... />
            buff.Append("\n  <Object ");

            // Writes the enum name, which is the form Enum.IsDefined accepts on load.
            buff.AppendFormat(@"type='{0}' ", lo._type);

            Transform transfo = lo.transform;
            LevelObjectAttribute[] attributes = lo._attributes;
            
            // Only attributes listed in the object's _attributes are written, in that order; an
            // attribute with no case is logged and skipped.
            if (attributes.Length > 0)
            {
                foreach (LevelObjectAttribute loa in attributes)
                {
                    switch (loa)
                    {
                        case (LevelObjectAttribute.X):
                            // Invariant culture matches the float.Parse calls in createObjects.
                            buff.AppendFormat(@"X='{0}' ", transfo.position.x.ToString(CultureInfo.InvariantCulture));
                            break;

                        case (LevelObjectAttribute.Y):
                            buff.AppendFormat(@"Y='{0}' ", transfo.position.y.ToString(CultureInfo.InvariantCulture));
                            break;

                        case (LevelObjectAttribute.SCALE_X):
                            buff.AppendFormat(@"SCALE_X='{0}' ", transfo.localScale.x.ToString(CultureInfo.InvariantCulture));
                            break;

                        case (LevelObjectAttribute.SCALE_Y):
                            buff.AppendFormat(@"SCALE_Y='{0}' ", transfo.localScale.y.ToString(CultureInfo.InvariantCulture));
                            break;

                        case (LevelObjectAttribute.MASS):
                            buff.AppendFormat(@"MASS='{0}' ", transfo.rigidbody.mass.ToString(CultureInfo.InvariantCulture));
                            break;

                        case (LevelObjectAttribute.SPRITE_NAME):
                            buff.AppendFormat(@"SPRITE_NAME='{0}' ", System.Security.SecurityElement.Escape(lo.getAttribute_SPRITE_NAME()));
                            break;

                        case (LevelObjectAttribute.ROTATION_Z):
                            // eulerAngles reports 0..360, so a rotation of -90 is saved as 270.
                            buff.AppendFormat(@"ROTATION_Z='{0}' ", transfo.rotation.eulerAngles.z.ToString(CultureInfo.InvariantCulture));
                            break;

                        case (LevelObjectAttribute.ATTRIBUTE_SPRITE_NAME):
                            buff.AppendFormat(@"ATTRIBUTE_SPRITE_NAME='{0}' ", System.Security.SecurityElement.Escape(lo.getAttribute_ATTRIBUTE_SPRITE_NAME()));
                            break;

                        case (LevelObjectAttribute.BACKGROUND_NAME):
                            buff.AppendFormat(@"BACKGROUND_NAME='{0}' ", System.Security.SecurityElement.Escape(lo.getAttribute_BACKGROUND_NAME()));
                            break;

                        case (LevelObjectAttribute.OTHER):
                            // getOtherAttributes is virtual, so each LevelObject subclass supplies
                            // its own key:value; string.
                            buff.AppendFormat(@"OTHER='{0}' ", System.Security.SecurityElement.Escape(lo.getOtherAttributes()));
                            break;

                        default:
                            Debug.LogWarning(string.Format("Unhandled LevelObjectAttribute {0} in LevelObject: {1}", loa, transfo.name));
                            break;
                    }
                }
            }

            // Each object is a self-closing element on its own line.
            buff.Append(@"/>"); // </Object>
        }

        buff.Append("\n</Level>");
        return buff.ToString();
    }
}
