using UnityEngine;
using System.Collections;

public delegate void HasBeenPlaced(GameObject p);
public delegate void NotPlaceable();

public enum LevelObjectType
{
    BLOCK,
    PLAYER,
    DAMSEL,
    SOLID,
    TREASURE,
    BREAKABLE,
    HINGE,
    FIRE,
    KEY,
    CAGE,
    LEVEL_COLLISION_GRAPHICS,
    WALLPAPER,
    LASER,
    PANEL_SWITCH,
    MOTOR,
    BUBBLE,
    BACKGROUND_OBJECT
}
public enum LevelObjectAttribute
{
    X,
    Y,
    SCALE_X,
    SCALE_Y,
    MASS,
    SPRITE_NAME,
    ROTATION_Z,
    ATTRIBUTE_SPRITE_NAME,
    BACKGROUND_NAME,
    OTHER
}

/// <summary>
/// Every "object" in a level should be a descendant of this base class. Level object accessible properties can be saved into levels.
/// </summary>
[System.Serializable]
public class LevelObject : MonoBehaviour
{
    /// <summary>
    /// Defines the type of this LevelObject. This value gets serialised into level XML objects.
    /// </summary>
    public LevelObjectType _type;
    /// <summary>
    /// Defines the accessible attributes of this LevelObject. Only the attributes defined here can be written into levels XML and/or generalised or used alike.
    /// </summary>
    public LevelObjectAttribute[] _attributes;
    public bool _disableMeshRenderer;
    public string[] _alterableParameters;

    protected ParticlesOnCollision _particlesOnCollisionScript;

	public virtual void Start()
    {
        _particlesOnCollisionScript = this.gameObject.GetComponent<ParticlesOnCollision>();
        if (_particlesOnCollisionScript != null)
        {
            _particlesOnCollisionScript.OnCollidedAndEmitted = OnCollidedAndEmitted;
        }
	}

	public virtual void Awake()
	{
		if (_disableMeshRenderer)
		{
			MeshRenderer mr = this.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			if (mr)
			{ // some LevelObject types do not have to have mesh renderers if they act as triggers and/or whatever
		        mr.enabled = false;
			}
		}
	}

    /// <summary>
    /// Retrieves the file name of level object's sprite.
    /// </summary>
    /// <returns></returns>
	public string getAttribute_SPRITE_NAME()
	{
		SpriteNameStorer sns = this.gameObject.GetComponent(typeof(SpriteNameStorer)) as SpriteNameStorer;
		if (sns)
		{
			return sns.getSpriteName();
		}
		else
		{
			Debug.LogWarning("_spriteName not found");
			return string.Empty;
		}
	}
    public string getAttribute_ATTRIBUTE_SPRITE_NAME()
    {
        AttributeSpriteNameStorer sns = this.gameObject.GetComponent(typeof(AttributeSpriteNameStorer)) as AttributeSpriteNameStorer;
        if (sns)
        {
            return sns.getAttributeSpriteName();
        }
        else
        {
            Debug.LogWarning("_attributeSpriteName not found");
            return string.Empty;
        }
    }
    public string getAttribute_BACKGROUND_NAME()
    {
        BackgroundNameStorer sns = this.gameObject.GetComponent(typeof(BackgroundNameStorer)) as BackgroundNameStorer;
        if (sns)
        {
            return sns.getBackgroundName();
        }
        else
        {
            Debug.LogWarning("_backgroundName not found");
            return string.Empty;
        }
    }

    /// <summary>
    /// Sets a file name of a sprite which is to be displayed on the level object.
    /// </summary>
    /// <param name="name"></param>
	public void setAttribute_SPRITE_NAME(string name)
	{
		SpriteNameStorer[] ss = this.gameObject.GetComponents<SpriteNameStorer>();
		if (ss != null && ss.Length > 0)
		{
			for (int i = 0; i < ss.Length; i++)
			{
				ss[i].setAttribute_SPRITE_NAME(name);
			}
		}
		else
		{
			Debug.LogWarning("Component not found - argument: " + name);
		}
	}
    public void setAttribute_ATTRIBUTE_SPRITE_NAME(string name)
    {
        AttributeSpriteNameStorer[] ss = this.gameObject.GetComponents<AttributeSpriteNameStorer>();
        if (ss != null && ss.Length > 0)
        {
            for (int i = 0; i < ss.Length; i++)
            {
                ss[i].setAttribute_ATTRIBUTE_SPRITE_NAME(name);
            }
        }
        else
        {
            Debug.LogWarning("Component not found - argument: " + name);
        }
    }
    public void setAttribute_BACKGROUND_NAME(string name)
    {
        BackgroundNameStorer[] ss = this.gameObject.GetComponents<BackgroundNameStorer>();
        if (ss != null && ss.Length > 0)
        {
            for (int i = 0; i < ss.Length; i++)
            {
                ss[i].setAttribute_BACKGROUND_NAME(name);
            }
        }
        else
        {
            Debug.LogWarning("Component not found - argument: " + name);
        }
    }

    /// <summary>
    /// Returns a string serialisation of "other" attributes. The string must be composed of series of (atttribute-name):(attribute-value-string) pairs delimited by ";" symbol. E.g. key0:value0;key1:value1;
    /// </summary>
    /// <returns></returns>
    public virtual string getOtherAttributes()
    {
        return string.Empty;
    }
    /// <summary>
    /// Sets other, third party attribute values for LevelObject. The string must be composed of series of (atttribute-name):(attribute-value-string) pairs delimited by ";". E.g. key0:value0;key1:value1;
    /// </summary>
    /// <param name="attributes"></param>
    public void setOtherAttributes(string attributes)
    {
        Hashtable buff = new Hashtable();
        string[] split = attributes.Split(';');
        for (int i = 0, m = split.Length - 1; i < m; i++)
        {
            string[] keyval = split[i].Split(':');
            buff.Add(keyval[0], keyval[1]);
        }
        setOtherAttributes(buff);
    }

    /// <summary>
    /// Convenience method.
    /// </summary>
    /// <param name="keys"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    protected string getParsedOtherAttributes(string[] keys, string[] values)
    {
        int l = values.Length;
        if (keys.Length != l)
        {
            Debug.LogError("There must be the same amount of keys and values.");
            return string.Empty;
        }
        System.Text.StringBuilder buff = new System.Text.StringBuilder();
        for (int i = 0; i < l; i++)
        {
            buff.AppendFormat("{0}:{1};", keys[i], values[i]);
        }
        return buff.ToString();
    }

    /// <summary>
    /// This method receives the "other" attribute names and their data. Every descendant performs necessary actions here.
    /// </summary>
    /// <param name="attributes"></param>
    protected virtual void setOtherAttributes(System.Collections.Hashtable attributes)
    {
    }

    private void OnCollidedAndEmitted(Collision coll, bool didEmit)
    {
    }

    private void DisableAllColliders()
    {
    }
}

/// <summary>
/// Storage container which allows LevelObjects to store values necessary for level storage/serialisation which can be retrieved at a later point.
/// </summary>
public class OtherAttributeStorer : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
