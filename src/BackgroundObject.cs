/*
 * Sets up a decorative sprite object. On start it takes the next value of a shared draw-layer
 * counter and moves one unit along its local Z axis. If it is marked as hinged, it also gets a
 * non-colliding rigidbody and a hinge joint so it can swing about a point. Its sprite-map-size
 * flag and hinge settings are written out as four key/value strings and read back from a
 * hashtable. The invariant culture is used so decimal separators survive the round trip.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

[RequireComponent(typeof(EasySprite))]
public class BackgroundObject : LevelObject 
{
    [HideInInspector]
    public static Color DEFAULT_COLORMULT = new Color(0f,0f,0f,0f);

    /// <summary>
    /// Shared by every instance: each Start takes the current value and then increments it, so
    /// objects started later draw on higher layers.
    /// </summary>
    public static int _drawLayer;

    public bool _isHinged;
    public Vector2 _hingePosition;
    public Color _colorMult = DEFAULT_COLORMULT;
    
    public override void Start()
    {        
        GetComponent<EasySprite>()._drawLayer = _drawLayer;
        _drawLayer++;        
        
        base.Start();
        
        transform.Translate(Vector3.forward);
        
        // handle hinge
        if (_isHinged) {
            Rigidbody rigidbody = gameObject.AddComponent< Rigidbody >();
            rigidbody.detectCollisions = false;
            rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            rigidbody.angularDrag = 1;
            
            HingeJoint hingeJoint = gameObject.AddComponent< HingeJoint >();
            hingeJoint.axis = Vector3.forward;
            hingeJoint.anchor = _hingePosition;
        }
    }
    
    public override string getOtherAttributes()
    {
		string[] keys = new string[]{ "spriteMapSize", "isHinged", "hingeX", "hingeY" };
		string[] values = new string[4];
	
        EasySprite sprite = GetComponent<EasySprite>();

		values[0] = sprite._useSpriteMapSize.ToString();
		values[1] = _isHinged.ToString();
		values[2] = _hingePosition.x.ToString(CultureInfo.InvariantCulture);
		values[3] = _hingePosition.y.ToString(CultureInfo.InvariantCulture);

		return getParsedOtherAttributes( keys, values );
    }
    
    protected override void setOtherAttributes( Hashtable attributes )
    {
        EasySprite sprite = GetComponent<EasySprite>();
        
        // Each parse throws if its key is missing, because the resulting null string fails
        // bool.Parse and float.Parse.
        sprite._useSpriteMapSize = bool.Parse( attributes["spriteMapSize"] as string );
        _isHinged = bool.Parse( attributes["isHinged"] as string );
        _hingePosition.x = float.Parse(attributes["hingeX"] as string, CultureInfo.InvariantCulture); 
        _hingePosition.y = float.Parse(attributes["hingeY"] as string, CultureInfo.InvariantCulture); 

        name = "BG " + sprite._spriteName;
    }
}
