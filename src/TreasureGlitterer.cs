/*
 * Every _interval seconds, emits one particle burst at a random treasure from the list gathered
 * when a level loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureGlitterer : MonoBehaviour 
{
    public CachedParticleEmitter _emitter;
    public float _interval = 0.5f;

    List< Treasure > _treasures;

    float _timer;

    public void Awake()
    {
        _treasures = new List< Treasure >();

        Messenger.AddListener( "LEVEL_LOADED_EVENT", onLevelLoaded );
    }

    public void OnDestroy()
    {
        Messenger.RemoveListener( "LEVEL_LOADED_EVENT", onLevelLoaded );
    }

    void onTreasureCollected( Treasure treasure )
    {
        _treasures.Remove( treasure );
    }

    void onLevelLoaded()
    {
        _treasures.Clear();

        // Rebuilds the list from scratch with every active Treasure found in the scene.
        _treasures.AddRange( FindObjectsOfType(typeof(Treasure)) as Treasure[] );
    }

    public void Update()
    {
        _timer += Time.deltaTime;

        if ( _timer >= _interval )
        {
            doGlitter();

            // Subtracting the interval instead of zeroing keeps the leftover time: a 0.6 s frame
            // with a 0.5 s interval carries 0.1 s over.
            _timer -= _interval;
        }
    }

    void doGlitter()
    {
        int count = _treasures.Count;
        if ( count > 0 )
        {
            int index = Random.Range( 0, count );

            Treasure treasure = _treasures[index];
            // A destroyed treasure compares equal to null in Unity, so it is dropped from the list
            // and that tick emits nothing.
            if ( treasure == null )
            {
                _treasures.RemoveAt(index);
            }
            else
            {
                _emitter.emit( treasure.transform.position );
            }
        }
    }
}
