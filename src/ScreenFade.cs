/*
 * Fades toward white by showing a MeshRenderer and lerping its material colour from transparent
 * white to opaque white, through hooks overridden from Transition.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class ScreenFade : Transition
{
    private Material _mat;
    private MeshRenderer _renderer;
    private Color _clearWhite = new Vector4(1,1,1,0);

    protected override void onFadeStart() {
        _renderer.enabled = true;
        _mat.color = _clearWhite;

    }

    protected override void onFadeEnd() {
        _renderer.enabled = false;
    }

    protected override void init() {
        _renderer = GetComponent<MeshRenderer> ( );
        if ( _renderer == null ) {
            Debug.LogError ( gameObject.name + " has ScreenFade-script wich " +
                "requires a MeshRenderer wit a material !" );
            enabled = false;
            return;
        }

        // Reading renderer.material gives this renderer its own material instance, so colour
        // changes leave other users of the shared material untouched.
        _mat = _renderer.material;
        if ( _mat == null ) {
            Debug.LogError ( gameObject.name + " has ScreenFade-script wich " +
                "requires a MeshRenderer wit a material !" );
            enabled = false;
            return;
        }

    }


    protected override void setFade(float fadeScale) {        
        // Color.Lerp clamps fadeScale to 0..1, so 0 gives alpha 0, 0.5 gives alpha 0.5 and 1 gives
        // opaque white.
        _mat.color = Color.Lerp ( _clearWhite, Color.white, fadeScale );
    }
}
