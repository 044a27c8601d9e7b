/*
 * Keeps one running score, mirrors it into an optional TextMesh counter, and spawns a floating
 * pop-up prefab for each awarded amount. Awake resets the score, loads the pop-up prefabs once
 * into a static table shared by all instances, and records itself as the instance that the static
 * obsolete helpers forward to. ShowScore only awards amounts that have a loaded prefab, so the
 * score change and the pop-up always happen together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/** Handles score calculations
 */
public class ScoreSystem : MonoBehaviour
{
	/** Bits and Pieces use a Counter to show the score, same goes for Pure Evil.
	 * This is usually handled in the PlayerControl class.
	 * 
	 * Main purpose for this property is backwardcompability and future-proofing.
	 */
	public TextMesh Counter = null;
	
	// For scoring system
	private static Dictionary<int,GameObject> prefabs = null;
	
	/// <summary>
	/// Set through Score rather than directly, so that the counter text stays in step.
	/// </summary>
	private int globalScore = 0;
	public int Score {
		get {return globalScore;}
		set {
			globalScore = value;
			UpdateCounter();	
		}
	}
	
	[System.Obsolete("For backwardcomptibility, should use GetInstance().Score-property instead.")]
	public static int score{
		get{return ScoreSystem.GetInstance().Score;}	
	}
	
	// For backwardcomp
	private static ScoreSystem instance = null;
	
	public void Awake (){
		this.Init ();
	}
	
	// Inits prefab resources.
	private void Init ()
	{
		this.globalScore = 0;
		if(this.Counter == null) {
			Debug.LogWarning ("Warning ScoreSystem does not have its Counter-property set !");	
		}

		// The table is static, so only the first instance to wake loads it and later instances
		// reuse it. Amounts whose resource is missing or has no EasySprite are left out.
		if(prefabs == null){
			prefabs = new Dictionary<int, GameObject>();
			this.TryLoadScore (200);
			this.TryLoadScore (500);
			this.TryLoadScore (1000);
			this.TryLoadScore (2000);
		}
		// The last instance to wake wins. GetInstance returns null until one has woken, so the
		// static helpers below throw a NullReferenceException before then.
		ScoreSystem.instance = this;
	}
	
	public static ScoreSystem GetInstance(){
		return ScoreSystem.instance;
	}
	
	public void SetShowing(bool isShowing){
		if(this.Counter!=null) {
			this.Counter.renderer.enabled = isShowing;	
		}	
	}
	
	public void ShowScore(int score, Vector3 pos){
		Vector3 dir = Vector3.up; // Straight out
		// The sideways offset is drawn from -0.8 to 0.8 and the upward part is scaled to between
		// 0.8 and 1, for example (0.5, 0.9, 0).
		dir.x = Mathf.Clamp(dir.x + UnityEngine.Random.Range(-0.8f,0.8f),-1,1);
		dir.y *= UnityEngine.Random.Range(0.8f, 1);
		this.ShowScore (score, pos, dir);
	}
	
	public void TryDisableAll(){
		// Finds every object in the loaded scene with a Score component and deactivates it
		// together with its children.
		Score[] scores = UnityEngine.Object.FindObjectsOfType(typeof(Score)) as Score[];
		if(scores!=null && scores.Length>0){
			for(int i=0; i<scores.Length; i++){
				scores[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public void ShowScore(int score, Vector3 pos, Vector3 direction){
		// An amount without a loaded prefab, such as 300, is rejected before the score changes.
		if(!prefabs.ContainsKey(score)){
			Debug.LogWarning(string.Format("No prefab loaded for {0} !",score));
			return;	
		}
		
		this.Score += score;
		UnityEngine.Object.Instantiate(prefabs[score], pos, Quaternion.identity);
	}
	
	private bool TryLoadScore(int score){
		if(prefabs.ContainsKey(score)){
			return true;
		}
		
		// Loaded from the Resources path Scores/Score_<amount>, for example Scores/Score_500.
		GameObject scorePrefab = Resources.Load("Scores/Score_"+score) as GameObject;
		bool success = scorePrefab != null;
		if(!success){
			return success;	
		}
		
		EasySprite sprite = scorePrefab.GetComponent<EasySprite>();
		success = sprite != null;
		if(!success){
			return success;	
		}
		
		prefabs.Add(score, scorePrefab);
		return true;
	}
	
	private void UpdateCounter(){
		if(this.Counter != null) {
			this.Counter.text = this.globalScore.ToString();	
		}
	}
	
	// Backwardscompatibility y'all !
	[System.Obsolete("For backwardcomptibility, should use GetInstance().Score-property instead.")]
	public static void setScore(int amount){
		ScoreSystem.GetInstance().Score = amount;
	}
	
	[System.Obsolete("For backwardcomptibility, should use GetInstance().Score-property instead.")]
	public static void addScore(int score){
		ScoreSystem.GetInstance().Score += score;
	}
	
	[System.Obsolete("For backwardcomptibility, should use GetInstance().ShowScore() instead.")]
	public static void addScore(int score, Vector3 pos){
		ScoreSystem.GetInstance().ShowScore(score, pos);
	}
	
	[System.Obsolete("For backwardcomptibility, should use GetInstance().SetShowing() instead.")]
	public static void setShowing(bool isShowing){
		ScoreSystem.GetInstance().SetShowing(isShowing);
	}
	
	[System.Obsolete("For backwardcomptibility, should use GetInstance().ShowScore() instead.")]
	public static void addScore(int score, Vector3 pos, Vector3 dir){
		ScoreSystem.GetInstance().ShowScore (score, pos, dir);
	}
}
