/*
 * Wraps Unity's Social API in a lazily created singleton and keeps a registry of achievements that
 * game code updates by id. RegisterAchivement either adds an achievement or merges its progress
 * into an existing entry with the same id. UpdateAndReport finds the entry, changes its progress,
 * and then reports it at once or queues it until ReportBufferedAchivements sends the queue. An
 * achievement whose completion has been confirmed is dropped from the registry on its next update.
 * Most platform calls pass straight through to Social, while a few answer false without contacting
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using PiecesAchivements;
using PreviewLabs;

public class PiecesSocial : ISocialPlatform
{
	#region Achivement handling
	private static PiecesSocial _instance;

	/// <summary>
	/// Queue of achievements waiting for ReportBufferedAchivements; it holds at most one entry per
	/// id.
	/// </summary>
	private List<PiecesAchivement> _bufferedAchivements;

	/// <summary>
	/// Created on the first valid registration; until then, lookups return null.
	/// </summary>
	private static List<PiecesAchivement> _registeredAchivements = null;
	
	/// <summary>
	/// Cache of leaderboards made by the static CreateLeaderboard, matched by id.
	/// </summary>
	private static List<ILeaderboard> _leaderboardInstances;
	
	protected PiecesSocial ()
	{
	}
	
	public static PiecesSocial Instance {
		get {
			if (_instance == null) {
				_instance = new PiecesSocial ();
			}
			return _instance;
		}
	}
	
	public void RegisterAchivement (PiecesAchivement achivement, bool report)
	{
		if (achivement == null) {
			ACHIVEMENT_DEBUG ("Error in PiecesSocial::RegisterAchivement()\nCan't register NULL !");	
			return;
		}
		
		if (string.IsNullOrEmpty (achivement.id)) {
			ACHIVEMENT_DEBUG ("PiecesSocial::UpdateAndReport()\nIgnoring registration of empty id achivement.");
			return;	
		}
		
		if (_registeredAchivements == null) {
			_registeredAchivements = new List<PiecesAchivement> ();	
		} else {
				
			PiecesAchivement original = null;
			foreach (PiecesAchivement A in _registeredAchivements) {
				if (string.Compare (A.id, achivement.id) == 0) {
					original = A;
					break;
				}
			}
			
			// An existing entry keeps the higher progress: if it has 3 and the new one has 5, it
			// becomes 5, but if the new one has 2, it stays at 3. In both cases the new object is
			// not added and no report is made.
			if (original != null) {
				if (original.Current > achivement.Current) {
					ACHIVEMENT_DEBUG ("PiecesSocial::RegisterAchivement()\nAn achivement with the same ID \"" + achivement.id + "\" had already been registered with a higher progress !");
					return;
				}
				original.Current = achivement.Current;
				return;
			}
		}
		_registeredAchivements.Add (achivement);	
		
		// A newly added achievement is optionally reported with its current percentage, and the
		// result is ignored.
		if (report) {
			ReportProgress (achivement.id, achivement.percentCompleted, 
				delegate(bool result) {
				}
			);
		}
		
	}
	
	public PiecesAchivement FindAchivement (string id)
	{
		if(_registeredAchivements == null) {
			return null;
		}
			
		PiecesAchivement target = null;
		foreach(PiecesAchivement PA in _registeredAchivements){
			if(string.Compare(PA.id, id)==0){
				target = PA;
				break;
			}
		}
		
		if(target == null){
			ACHIVEMENT_DEBUG_NOT_EDITOR ("PiecesSocial::FindAchivement()\nNo achivement with id \"" + id + "\" registered ! Could have been removed due to it being completed.");
			return null;
		}
		return target;	
	}
	
	public void UpdateAndReport (String id, double value, bool fixedPercentage = false)
	{
		if (string.IsNullOrEmpty (id.Trim ())) {
			ACHIVEMENT_DEBUG ("PiecesSocial::UpdateAndReport()\nIgnoring updating of empty id achivement.");
			return;	
		}
		
		if (_registeredAchivements == null || _registeredAchivements.Count == 0) {
			ACHIVEMENT_DEBUG ("PiecesSocial::UpdateAndReport()\n No registered achivement, should only happen if ALL is taken.");
			return;	
		}
		
		PiecesAchivement target = FindAchivement (id);
		if (target != null) {
			
			// Once completion has been confirmed, the next update removes the achievement instead
			// of changing it, so later FindAchivement calls return null for that id.
			if(target.HasReportedCompletion){
				ACHIVEMENT_DEBUG ("PiecesSocial::UpdateAndReport()\nPiecesAchivement with id \"" + id + "\" will be removed since it has already reported 100%.");
				_registeredAchivements.Remove(target);
				return;	
			}
			
			// With fixedPercentage the value is a percentage of Target, so 50 with target 4 sets
			// current to 2. Otherwise the value is added and clamped, so 3 plus 2 with target 4
			// gives 4.
			if (fixedPercentage) {
				target.percentCompleted = value;
			} else {
				target.Current += value;
			}	
		ACHIVEMENT_DEBUG ("PiecesSocial::UpdateAndReport()\nPiecesAchivement with id \"" + id + "\" now has current value = " + target.Current + ".");
			
			// Buffered achievements wait for ReportBufferedAchivements. The rest report now
			// through PiecesAchivement.ReportProgress, so its local-saving and only-when-completed
			// rules apply.
			if(target.UsesBufferedReport){
				Buffer (target);	
			}else{
				target
				.ReportProgress (delegate(bool sucess) {
					if (!sucess) {
						ACHIVEMENT_DEBUG ("Error in PiecesSocial::UpdateAndReport()\nPiecesAchivement with id \"" + id + "\" failed to update !");	
					}						
				}
				);	
			}
		}			
	}
	
	private void Buffer (PiecesAchivement A)
	{
		ACHIVEMENT_DEBUG ("PiecesSocial will buffer PiecesAchivement with id \"" + A.id + "\" now has current value = " + A.Current + ".");
		if (_bufferedAchivements == null) {
			_bufferedAchivements = new List<PiecesAchivement>();	
		}
		
		lock (_bufferedAchivements) {
			// Contains uses PiecesAchivement.Equals, which compares ids, so a second object with
			// the same id replaces the queued one at its index.
			if (_bufferedAchivements.Contains (A)) {
				ACHIVEMENT_DEBUG("This achivement was already bufferd.");
				_bufferedAchivements[_bufferedAchivements.IndexOf(A)] = A;
			}else{
				_bufferedAchivements.Add (A);	
			}
		}
	}
	
	public void ReportBufferedAchivements (string DEBUG_REASON = "")
	{
		if (_bufferedAchivements != null && _bufferedAchivements.Count > 0) {
			if(!string.IsNullOrEmpty(DEBUG_REASON)){
				ACHIVEMENT_DEBUG (string.Format ("Pieces social will report buffered achivements ({0}) Reason: {1}", _bufferedAchivements.Count, DEBUG_REASON));	
			}
			
			lock (_bufferedAchivements) {
				foreach (PiecesAchivement bPA in _bufferedAchivements) {
					// To get the right reference for the action.
					PiecesAchivement PA = bPA;
					PA.ReportProgress (
						delegate(bool sucess) {
							if (!sucess) {
								ACHIVEMENT_DEBUG ("Error in PiecesSocial::UpdateAndReport()\nPiecesAchivement named \"" + PA.id + "\" failed to update !");	
							}						
						}
					);
				}
			}
			// The queue is emptied whatever each report's outcome, so a failed report is not sent
			// again from here.
			_bufferedAchivements.Clear ();
		}
	}

	#endregion

	#region IBaseSocialPlatform implementation

	public void Authenticate (ILocalUser user, System.Action<bool> callback)
	{
		// A missing user or a blank user name fails at once, without calling the platform.
		if(user==null||string.IsNullOrEmpty(user.userName.Trim())){
			callback(false);
		}else{
			user.Authenticate(callback);
		}
	}

	public IAchievement CreateAchievement ()
	{
		return Social.CreateAchievement ();
	}
	
	public static ILeaderboard CreateLeaderboard (string name)
	{
		ILeaderboard n = null;
		// Returns the cached board whose id equals name, or creates one through Social, sets its
		// id to name and caches it.
		if(_leaderboardInstances == null || _leaderboardInstances.Count == 0){
			if(_leaderboardInstances == null){
				_leaderboardInstances = new List<ILeaderboard>();
			}
			n = PiecesSocial.Instance.CreateLeaderboard();
			n.id = name;
			_leaderboardInstances.Add (n);
		}else{
			bool found = false;
			foreach(ILeaderboard l in _leaderboardInstances){
				if(string.Compare(l.id, name) == 0){
					n = l;
					found = true;
					break;
				}
			}
			if(!found){
				_leaderboardInstances = new List<ILeaderboard>();
				n = PiecesSocial.Instance.CreateLeaderboard();
				n.id = name;
				_leaderboardInstances.Add (n);
			}
		}
		return n;
	}
	
	public ILeaderboard CreateLeaderboard ()
	{
		return Social.CreateLeaderboard ();
	}

	public bool GetLoading (ILeaderboard board)
	{
		// Board loading state is not tracked, so this always answers false.
		return false;
	}

	public void LoadAchievementDescriptions (System.Action<IAchievementDescription[]> callback)
	{
		Social.LoadAchievementDescriptions (callback);
	}

	public void LoadAchievements (System.Action<IAchievement[]> callback)
	{
		Social.LoadAchievements (callback);
	}

	public void LoadFriends (ILocalUser user, System.Action<bool> callback)
	{
		// Answers false to the callback, if there is one, without querying the platform.
		if (callback != null) {
			callback (false);
		}
	}

	public void LoadScores (ILeaderboard board, System.Action<bool> callback)
	{
		if (callback != null) {
			callback (false);
		}
	}

	public void LoadScores (string leaderboardID, System.Action<IScore[]> callback)
	{
		Social.LoadScores(leaderboardID,callback);
	}

	public void LoadUsers (string[] userIDs, System.Action<IUserProfile[]> callback)
	{
		Social.LoadUsers(userIDs,callback);
	}

	public void ReportProgress (string achievementID, double progress, System.Action<bool> callback)
	{
		Social.ReportProgress(achievementID,progress,callback);
	}

	public void ReportScore (long score, string board, System.Action<bool> callback)
	{
		Social.ReportScore(score,board,callback);
	}

	public void ShowAchievementsUI ()
	{
		Social.ShowAchievementsUI();
	}

	public void ShowLeaderboardUI ()
	{
		Social.ShowLeaderboardUI();
	}

	public ILocalUser localUser {
		get{ return Social.localUser;}
	}

	#endregion
	
	#region Utility
	static void ACHIVEMENT_DEBUG_EDITOR (string msg)
	{
	}

	static void ACHIVEMENT_DEBUG_NOT_EDITOR (string msg)
	{
		ACHIVEMENT_DEBUG (msg);
	}
	
	/// <summary>
	/// These logging helpers have empty bodies, so any messages passed to them are discarded.
	/// </summary>
	static void ACHIVEMENT_DEBUG (String msg)
	{
	}
	#endregion
}
