using UnityEngine;


[RequireComponent(typeof(EasySprite))]
public class Cage : MonoBehaviour
{
	// Timing
	private const float _callForHelpMinTime = 5.0f;
	private const float _callForHelpMaxTime = 10.0f; 

	private const int chanceToCallForHelp = 60;

	private CachedParticleEmitter _cageOpenEffect; 
	private EasySprite _sprite;
	

	//Calling For Help
	private SpeeachBubble _speechBubble;
	private float _callForHelpTimer = 0.0f;
	private float _callForHelpTime = _callForHelpMinTime;
	
	// Use this for initialization
	public void Start()
	{
		_cageOpenEffect = ParticleSystemManager.getEmitter(ParticleSystemType.CAGE_OPEN); 
		_sprite = GetComponent<EasySprite>();

		Transform speechBubble_T = transform.FindChild(SpeeachBubble.NameOfTransform);
		if(speechBubble_T == null)
		{
			Debug.LogError("Cage failed to find it's speechBubble child !");
		}
		else
		{
			_speechBubble = speechBubble_T.gameObject.GetComponent<SpeeachBubble>();
			if(_speechBubble == null)
			{
				Debug.LogError("Cage failed to find it's speechBubble child !");
			}
		}

		_speechBubble.Hide();

		// Randomize what seconds it calls on:
		var randSeed = Random.seed;
		Random.seed = (int)(Time.deltaTime);
		_callForHelpTime = 1 + Random.Range(_callForHelpMinTime, _callForHelpMaxTime);
		Random.seed = randSeed;
	}

	public void OnCollisionEnter(Collision collision)
	{
		GameObject colidedObject = collision.gameObject;

		if(colidedObject.active && colidedObject.CompareTag("Key") == true)
		{
			// Deactivate key for now - so it doesnt exist in next stage
			colidedObject.active = false;

			openCage(colidedObject);
		}
	}


	private void openCage(GameObject key)
	{
		// Play cage open effect
		_cageOpenEffect.emit(key.transform.position);
		_cageOpenEffect.emit(this.transform.position);

		// Show damsel
		Messenger<Vector3, int>.Broadcast("DAMSEL_COLLECTED_EVENT", this.transform.position, Damsel.GetDamselIndex());

		// Destroy key / cage
		Destroy(key);
		Destroy(gameObject);
	}

	public void LateUpdate()
	{
		TryCallForHelp();
	}

	private bool TryCallForHelp()
	{
		if(_speechBubble.SpriteIsShowing() == false)
		{
			_callForHelpTimer += Time.deltaTime;

			if(_callForHelpTimer >= _callForHelpTime)
			{
				// Ok, we met our time requirement, test random now. if successful, show up AND reset timer
				int chance = (int)Random.Range(0.0f, 100.0f);

				if(chance <= chanceToCallForHelp)
				{
					// Good chance, the egg managed to dump call for help!
					_callForHelpTimer = 0.0f;
					_callForHelpTime = Random.Range(_callForHelpMinTime, _callForHelpMaxTime);

					// Lets show it!
					_speechBubble.Show(RandDir());
					return true;
				}
			}
		}

		return false;
	}

	private Vector3 RandDir()
	{
		float maxY = _sprite.sprite.height * 0.55f;
		
		Vector3 randPos_Dir = Vector3.up * maxY;
		randPos_Dir.x = Random.Range(-1.22f, 1.22f);
		randPos_Dir.y += 0.25f * (1.33f - Mathf.Abs(randPos_Dir.x));
		randPos_Dir.z = -1.0f;
		
		return randPos_Dir;
	}
}
