/*
 * Turns a block into something the player breaks by flying into it. On start it layers two crack
 * decals and sometimes a bandage over the sprite, using a random sequence seeded from the block's
 * position. A collision with a flying player stops the flight and runs destroy. destroy removes
 * attached hinge objects, hides the decals and main sprite, disables colliders and the outline,
 * emits particles and plays a random sound. The sound's completion callback reports progress and
 * destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(PlaysSoundsAdvanced))]
[RequireComponent(typeof(EasySprite))]
public class Breakable : MonoBehaviour 
{
    public string[] _crackSpriteNames;
    public string _bandageSpriteName;
    public Color _outlineColor;
    
    private const string SoundCat = "breakable";
    
    private CachedParticleEmitter _destroyedEffect;
    private List< Sprite > _sprites;
    private EasySprite _sprite;
    
    private static int _crackIndex;
    /// <summary>
    /// Objects registered through attachHinge, created lazily on the first registration; destroy
    /// deletes each of them.
    /// </summary>
    private System.Collections.ArrayList _hinges;

    private PlaysSoundsAdvanced _playsSoundsScript;

    private BlockOutline _outline;

    public void Start()
    {
        // get sprite for camera referance
        _sprite = GetComponent<EasySprite>();
        
        _destroyedEffect = ParticleSystemManager.getEmitter( ParticleSystemType.BREAKABLE_DESTROYED );

        _playsSoundsScript = GetComponent<PlaysSoundsAdvanced>();
  
        // setup attributes
        setupAttributes(); 

        _outline = new BlockOutline(0.05f, gameObject, _outlineColor);
    }
    
    /// <summary>
    /// Runs as the completion callback of the destruction sound, so the GameObject is destroyed
    /// only after the sound finishes.
    /// </summary>
    private void DestructionSoundDone()
    {
        PiecesSocial.Instance.UpdateAndReport("grp.break500blocks",1,false);

        // die die die!
        Destroy(gameObject);        
    }

    public void OnCollisionEnter(Collision collision)
    {
        JumpPlayer player = collision.gameObject.GetComponent< JumpPlayer >();
        if ( player != null && player.isFlying)
        {
            player.stopFlight();

            destroy();
        }
    }
    
    public void attachHinge(GameObject hingeObject)
    {
        if (_hinges == null) {
            _hinges = new System.Collections.ArrayList();
        }
        
        _hinges.Add(hingeObject);
    }
    
    private void setupAttributes()
    {
        // init sprites
        _sprites = new List< Sprite >();

        Transform transform = base.transform;
        int crackSpriteCount = _crackSpriteNames.Length;
        // Saves the global random state so that seeding from the position below leaves other users
        // of Random undisturbed; it is restored at the end.
        int seed = Random.seed;
        // Seeds from the position: a block at (2, 3) gives (int)(5 * 3.456789) = 17, so blocks
        // with equal x+y get the same decal layout.
        Random.seed = (int)((transform.position.x + transform.position.y) * 3.456789f);
        // Needs at least one crack name, because the modulo in the loop divides by the count. The
        // loop advances the index before using it, so the first crack is start+1.
        _crackIndex = Random.Range (0, crackSpriteCount);
        // Passes 0 and 1 place two consecutive cracks; pass 2 places the bandage when the roll is
        // at most 65, about 65% of the time.
        for (int index = 0; index < 3; ++index)
        {
            // get next crack
            _crackIndex = (_crackIndex + 1) % crackSpriteCount;
            
            // select sprite name
            string spriteName = _bandageSpriteName;
            if (index < 2) // add decal 1 and 2
            {
                spriteName = _crackSpriteNames[_crackIndex];
            }
            else if (Random.Range(0f, 100f) > 65) // maybe decal 3?
            {
                continue;
            } 
            
            Vector2 size = SpriteLoader.getSpriteSizeInWorldUnits(spriteName, 0);
            // Shrinks the decal uniformly to fit the block on both axes, then expresses it as a
            // fraction of the block: on a 1x1 block, a 2x1 decal becomes 1x0.5.
            if (size.x > transform.localScale.x)
            {
                size /= (size.x / transform.localScale.x);
            }
            if (size.y > transform.localScale.y)
            {
                size /= (size.y / transform.localScale.y);
            }
            size.x /= transform.localScale.x;
            size.y /= transform.localScale.y;
            // create sprite
            Sprite sprite = SpriteLoader.addSprite( spriteName, gameObject, false, size.x, size.y, (int)SpriteLayer.MAIN, false, 0 );
            _sprites.Add( sprite );
            
            // adjust sprite
            if (index == 0)
            {
                sprite.drawLayer = 3;
                // Offsets are block-relative with the block spanning -0.5..0.5, so this puts the
                // decal flush in the top-left corner.
                sprite.SetOffset (new Vector2 (-0.5f + size.x * 0.5f, 0.5f - size.y * 0.5f));
            }
            else if (index == 1)
            {
                sprite.drawLayer = 3;
                // Mirrors the first crack into the bottom-right corner.
                sprite.SetOffset (new Vector2 (0.5f - size.x * 0.5f, -0.5f + size.y * 0.5f));
            }
            else if (index == 2)
            {
                sprite.drawLayer = 4;
                // Draws above the cracks at a random spot that keeps the decal fully inside the
                // block.
                float x = Random.Range (-0.5f + (size.x * 0.5f), 0.5f - (size.x * 0.5f));
                float y = Random.Range (-0.5f + (size.y * 0.5f), 0.5f - (size.y * 0.5f));
                sprite.SetOffset (new Vector2 (x, y));
            }
        }

        Random.seed = seed; // reset seed
    }

    public void destroy()
    {     
        if (_hinges != null && _hinges.Count > 0)
        {
            foreach (GameObject hinge in _hinges)
            {
                Destroy (hinge);
            }
            _hinges.Clear ();
        }
        
        if (_sprites != null && _sprites.Count > 0)
        {
            for (int index = 0; index < _sprites.Count; ++index)
            {
                Sprite crack = _sprites[index];
                if (crack != null)
                {
                    crack.manager.HideSprite (crack);
                }
            }
        }
        
        // Also turns off the parent's and children's colliders, so nothing collides with the block
        // while the sound plays before removal.
        DisableAllColliders();
        _sprite.setShowing(false);

        if (_outline != null) {
            _outline.Destroy();
        }

        // fall & explode effect
        _destroyedEffect.emit(transform.position); 
		
		_playsSoundsScript.PlayHookedRandomSound(false, PlaysSoundsAdvanced.HookTimeUpdateFunc.STANDARD, DestructionSoundDone, SoundCat, true);
    }
    
    private void DisableAllColliders()
    {
        Collider collider = gameObject.GetComponent<Collider>();
        if (collider != null)
            collider.enabled = false;
        
        if (gameObject.transform.parent != null)
        {
            Collider parentCollider = gameObject.transform.parent.GetComponent<Collider>();
            if (parentCollider != null)
                parentCollider.enabled = false;
        }
        
        Collider[] childColliders = gameObject.GetComponentsInChildren<Collider>();
        if (childColliders != null && childColliders.Length > 0)
        {
            for (int index = 0; index < childColliders.Length; ++index)
            {
                if (childColliders[index] != null)
                    childColliders[index].enabled = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Here the decals are removed from their managers, while destroy only hides them.
        if (_sprites != null && _sprites.Count > 0)
        {
            for (int index = 0; index < _sprites.Count; ++index)
            {
                Sprite crack = _sprites[index];
                if (crack != null)
                {
                    crack.manager.HideSprite (crack);
                    crack.manager.RemoveSprite (crack);
                }
            }
            _sprites.Clear();
        }

        if (_outline != null) {
            _outline.Destroy();
        }
    }
}
