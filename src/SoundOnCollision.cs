/*
 * Plays a random sound from a category when a collision strong enough touches the named layer,
 * with volume scaled by the impact.
 */
using UnityEngine;

public class SoundOnCollision : MonoBehaviour {

	public PlaysSoundsAdvanced _soundPlayer;
	
	public string _soundCategory = "block_hit";
	public float _triggeringForce = 0.01f;
	public string _collideWithLayer = "Solid";
	
	public void OnCollisionEnter(Collision collision) {
		float impact = collision.impactForceSum.magnitude;
		
		// Impacts below the threshold are ignored before contacts are checked.
		if (impact < _triggeringForce) {
			return;
		}
		
		// The first contact with the layer plays a sound, so each collision plays at most once.
		foreach(ContactPoint cp in collision.contacts) {
			if (cp.otherCollider.gameObject.layer == LayerMask.NameToLayer(_collideWithLayer)) {
				PlaySound(impact);
				break;
			}
		}
	}
	
	private void PlaySound(float impact) {
		_soundPlayer.PlayRandomSound(_soundCategory, false, false);
		// Volume is set after playback starts: an impact of 5 gives 0.5, and 12 or more clamps to
		// 1.
		_soundPlayer._audioSource.volume = Mathf.Clamp01(impact * 0.1f);
	}
}
