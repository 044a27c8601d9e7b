/*
 * Precomputes 200 sine samples across one full turn so that getSinus can read them by a 0-to-1
 * loop position. The table is filled lazily if no instance has run Awake first.
 */
using UnityEngine;

public class SinusLookup : MonoBehaviour {

    private const int _valueCount = 200;

    private static float[] _values;

	private void Awake() {
        init ( );
        this.enabled = false;
	}

    public static void init() {
        _values = new float[ _valueCount ];

        /*
		Lookup Sinus-values from
		0 to 2PI.
		*/
        float angle = 2f * Mathf.PI/_valueCount;
        for ( int i = 0 ; i < _valueCount ; i++ ) {
            _values[ i ] = Mathf.Sin ( angle * i );
        }
    }

    public static float getSinus(float loopPosition) {

        if ( _values == null ) {
            init ( );
        }

        // Example: 0.25 becomes index 50, which is sin(PI/2) = 1.
        loopPosition *= _valueCount;            
        return _values [ ( int )loopPosition];
    }
}
