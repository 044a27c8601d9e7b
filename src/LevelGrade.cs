/*
 * Shows zero to three star sprites for a level grade. setGrade shows the stars at once.
 * appearDramatically hides them and lets Update reveal one more star every
 * _dramaticGradeAppearInterval seconds, with particles, camera shake and a sound when show asked
 * for particles. Sprite setup waits until SpriteLoader is ready.
 */
using UnityEngine;


public class LevelGrade : MonoBehaviour
{	
	public PlaysSoundsAdvanced _soundPlayer;
	
	private int _currentGrade = 0;
	public float _dramaticGradeAppearInterval;
	
	private float _appearDramaticallyTimer;
	private int   _dramaticGradeProgress;
	
	private CachedParticleEmitter _starParticles;

	public EasySprite _grade1;
	public EasySprite _grade2;
	public EasySprite _grade3;
	
	private bool _started = false;
	
	private bool _showParticles;
	
	private bool _dramaticAppearanceOver = false;
	public bool dramaticAppearanceOver
	{
		get
		{
			return _dramaticAppearanceOver;
		}
	}
	
	public void Start()
	{
		// Returns early until the sprites can be initialised; show calls Start again for as long
		// as _started is unset.
		if(_started || !SpriteLoader.IsReady())
		{
			return;	
		}

		_grade1.initSprite(_grade1.getSpriteName());
		_grade2.initSprite(_grade2.getSpriteName());
		_grade3.initSprite(_grade3.getSpriteName());
		_grade1.setShowing(false);
		_grade2.setShowing(false);
		_grade3.setShowing(false);

		_started = true;
	}
	
	public void setGrade(int grade)
	{
		_currentGrade = grade;
		// Setting progress equal to the grade gives Update nothing to animate, so the stars appear
		// at once.
		_dramaticGradeProgress = grade;
		setGradeInternal(grade);
	}
	
	private void setGradeInternal(int grade)
	{
		Vector3 newPos = Vector3.zero;
		bool show = false;

		switch(grade)
		{
		// Any grade outside 1..3, e.g. 5 or -1, hides all three stars.
		default:
		case 0:
			_grade1.setShowing(false);
			_grade2.setShowing(false);
			_grade3.setShowing(false);
			break;
		case 1:
			_grade1.setShowing(true);
			if(_showParticles)
			{
				newPos = _grade1.transform.localPosition;
				show = true;
			}
			_grade2.setShowing(false);
			_grade3.setShowing(false);
			break;
		case 2:
			_grade1.setShowing(true);
			_grade2.setShowing(true);
			if(_showParticles)
			{
				newPos = _grade2.transform.localPosition;
				show = true;
			}
			_grade3.setShowing(false);
			break;
		case 3:
			_grade1.setShowing(true);
			_grade2.setShowing(true);
			_grade3.setShowing(true);
			if(_showParticles)
			{
				newPos = _grade3.transform.localPosition;
				show = true;
			}
	
			break;
		}
		
		// show can only be true when particles were requested through show(…, true), which is also
		// where _starParticles is fetched.
		if(show)
		{
			newPos.z = -1f;
			newPos.y += 0.5f;
				
			_starParticles.emit(newPos);

			CameraShake.StartShake(Camera.main, 0.23f, 0.1f, 0.05f);
			
			if(_soundPlayer != null)
			{
				_soundPlayer.PlaySound("gui_success_grade", "gui_success_grade");
			}
		}
	}
	
	public void show(bool isShowing, bool showParticles = false)
	{
		if(!_started)
		{
			Start();
		}
		
		_showParticles = showParticles;
		
		if(showParticles)
		{
			_starParticles = ParticleSystemManager.getEmitter(ParticleSystemType.LEVEL_GRADE_APPEARS);
		}
		
		_grade1.setShowing(isShowing && _currentGrade > 0);
		_grade2.setShowing(isShowing && _currentGrade > 1);
		_grade3.setShowing(isShowing && _currentGrade > 2);
	}
	
	public void appearDramatically()
	{
		// A grade of 0 has nothing to reveal, so the appearance counts as over right away.
		_dramaticAppearanceOver = _currentGrade <= 0;
		
		_dramaticGradeProgress = 0;
		_appearDramaticallyTimer = _dramaticGradeAppearInterval;
		
		show(true, true);
		setGradeInternal(0);
	}
	
	private void Update()
	{
		if(_dramaticGradeProgress < _currentGrade)
		{
			_appearDramaticallyTimer -= RealTime.deltaTime;
			if(_appearDramaticallyTimer <= 0.0f)
			{
				// Adding the interval instead of resetting keeps the overshoot: with an interval
				// of 0.5 and a timer at -0.1, the next star comes 0.4 seconds later.
				_appearDramaticallyTimer += _dramaticGradeAppearInterval;
				++_dramaticGradeProgress;
				setGradeInternal(_dramaticGradeProgress);
				
				if(_dramaticGradeProgress == _currentGrade)
				{
					_dramaticAppearanceOver = true;
				}
			}
		}
	}
	
	public void OnDisable()
	{
		 show(false);	
		_dramaticGradeProgress = 0;
		_appearDramaticallyTimer = _dramaticGradeAppearInterval;
		_currentGrade = 0;
	}
	
	public void OnEnable ()
	{
		 show(true);	
	}
}
