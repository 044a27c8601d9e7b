/*
 * Seeds achievement tracking from the blueprint list set in the inspector, then merges in what the
 * platform knows. Start copies the blueprints into a static list, replaces those kept in
 * PlayerPrefs with their saved records, registers those with PiecesSocial without reporting, and
 * starts authentication. After a successful sign-in, ProcessLoadedAchievements drops the
 * achievements that the server already marks complete and copies the server's progress into the
 * matching entries. It then registers every remaining entry, reporting it unless it only reports
 * when completed.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using PiecesAchivements;

/// <summary>
/// Uses blueprints for starting point of achievements, as well as loads user information.
/// Used to "connect" the PiecesSocial to PiecesAchievements
/// 
/// Will load internal values from PlayerPrefs later.
/// 
/// Should be placed in the first screen or gui in game.
/// </summary>
public class PiecesSocialHookup : MonoBehaviour
{
	
	[SerializeField]
	public List<PiecesAchivement> SupportedAchivements = new List<PiecesAchivement> ();
	/// <summary>
	/// Static working copy rebuilt by every Start, so the list of the most recently started hookup
	/// is the one used.
	/// </summary>
	private static List<PiecesAchivement> _supportedAchivements = null;
	
	public void Start ()
	{
		
		_supportedAchivements = new List<PiecesAchivement> ();
		_supportedAchivements.AddRange (this.SupportedAchivements);
		if (_supportedAchivements != null && _supportedAchivements.Count > 0) {
			for (int i = 0; i < _supportedAchivements.Count; i++) {
				PiecesAchivement PA = _supportedAchivements [i];
				// Null or id-less entries are skipped here but stay in the list;
				// RegisterAchivement later ignores them.
				if (PA == null || string.IsNullOrEmpty (PA.id))
					continue;
				if (PA.UsesPlayerPrefs || PA.OnlyReportWhenCompleted) {
					ACHIVEMENT_DEBUG_EDITOR ("Will search PlayerPrefs for [OnlyReportWhenCompleted] achivement with id " + PA.id);
					PiecesAchivement load = PiecesAchivement.LoadFromPlayerPrefs (PA);
					if (load == null) {
						ACHIVEMENT_DEBUG_EDITOR ("NOT FOUND, saving blank !");
						// With no saved record yet, the blueprint is saved so that the next run
						// finds it.
						_supportedAchivements [i].SaveToPlayerPrefs ();
					} else {						
						ACHIVEMENT_DEBUG_EDITOR ("FOUND, current = "+load.Current.ToString("F2")+", target = "+load.Target.ToString("F2")+".");
						// The loaded record replaces the blueprint only in the working list; the
						// inspector list keeps the blueprint.
						_supportedAchivements [i] = load;	
						ACHIVEMENT_DEBUG_EDITOR (string.Format("Replacing blueprint achivement with playpref-values. Current = {0}, Target = {1} => Percentage = {2}%",
							                                   _supportedAchivements[i].Current.ToString("F2"),
							                                   _supportedAchivements[i].Target.ToString("F2"),
							                                   _supportedAchivements[i].percentCompleted.ToString("F2")));							
					}
					PiecesSocial.Instance.RegisterAchivement (_supportedAchivements [i], false);
				}
			}
		}
		
		Thread.Sleep(0);
		// The result arrives in ProcessAuthentication. On failure nothing more is loaded, and only
		// the entries registered above are tracked.
		PiecesSocial.Instance.Authenticate(Social.localUser,ProcessAuthentication);
	}
	
	void ProcessAuthentication (bool success)
	{
		if (success) {
			ACHIVEMENT_DEBUG_NOT_EDITOR ("PiecesSocialHookup:\nAuthenticated, checking achievements");
			// Request loaded achievements, and register a callback for processing them
			PiecesSocial.Instance.LoadAchievements (ProcessLoadedAchievements);
		} else {
						ACHIVEMENT_DEBUG_NOT_EDITOR ("PiecesSocialHookup:\nFailed to authenticate");
		}
	}
	
	void ProcessLoadedAchievements (IAchievement[] achievements)
	{
		lock (achievements) {
			if (achievements.Length == 0)
				ACHIVEMENT_DEBUG ("PiecesSocialHookup:\nError: no achievements found on the server. All \"supported\" will be registered.");
			else {
					ACHIVEMENT_DEBUG ("PiecesSocialHookup:\nGot " + achievements.Length + " achievements from server (that the user has reported something on).");
				foreach (IAchievement achievement in achievements) {
					// Achievements the server marks complete are removed from the working list
					// first, so the lookup below and the final registration skip them.
					if (achievement.completed) {
						ACHIVEMENT_DEBUG ("Achivement from server \"" + achievement.id + "\" is already completed, so we won't register it to PiecesSocialHookup.");
						this.TryRemoveSupportedAchivement (achievement);
					}
				}
				foreach (IAchievement achievement in achievements) {
					if (string.IsNullOrEmpty (achievement.id.Trim ())) {
						ACHIVEMENT_DEBUG ("Got achivement with empty ID from server, ignoring it.");
						continue;
					}
					PiecesAchivement reference = null;
					try {
						reference = this.TryFindSupportedAchivement (achievement);
					} catch (System.Exception E) {
						ACHIVEMENT_DEBUG (
			                                string.Format ("Error in PiecesSocialHookup::ProcessLoadedAchievements()\nMessage: {0}\nStacktrace: {1}", E.Message, E.StackTrace));
						continue;
					}
					
					if (reference != null) {
						ACHIVEMENT_DEBUG ("PiecesSocialHookup has deemed the achivement \"" + achievement.id + "\" to be supported and will register it on to PiecesSocial.");
						reference.hidden = achievement.hidden;
						// Server values overwrite local ones, including progress that is lower.
						// percentCompleted writes current without clamping.
						reference.percentCompleted = achievement.percentCompleted;
						reference.lastReportedDate = achievement.lastReportedDate;
						if (reference.UsesPlayerPrefs||reference.OnlyReportWhenCompleted) {
							reference.SaveToPlayerPrefs ();	
						}
					}
				}
			}
		}
		
		if(_supportedAchivements!=null)
		foreach(PiecesAchivement A in _supportedAchivements){
			// Entries already registered in Start are matched by id and only have their progress
			// merged, so the report flag takes effect only for entries registered here for the
			// first time.
			PiecesSocial.Instance.RegisterAchivement(A,A!=null && !A.OnlyReportWhenCompleted);
		}
		Thread.Sleep(0);
	}
	
	void TryRemoveSupportedAchivement (IAchievement achivement)
	{
		// Matches the first entry with an equal id; an unmatched id leaves the list unchanged.
		PiecesAchivement target = null;
		
		lock (_supportedAchivements) {
			for (int i = 0; i < _supportedAchivements.Count; i++) {
				PiecesAchivement PA = _supportedAchivements [i];
				if (PA != null && string.Compare (PA.id, achivement.id) == 0) {
					target = PA;
					break;	
				}
			}
		}
		if (target != null) {
			_supportedAchivements.Remove (target);
		}
	}
	
	PiecesAchivement TryFindSupportedAchivement (IAchievement achivement)
	{
		PiecesAchivement target = null;
		
		lock (_supportedAchivements) {
			for (int i = 0; i < _supportedAchivements.Count; i++) {
				PiecesAchivement PA = _supportedAchivements [i];
				if (PA != null && string.Compare (PA.id, achivement.id) == 0) {
					target = PA;
					break;	
				}
			}
		}
		// A server achievement with no matching blueprint gives null, and the caller ignores it.
		if (target == null) {
						ACHIVEMENT_DEBUG(string.Format("Achivement with id \"{0}\" from social was not handled by PiecesSocialHookup !", achivement.id));
		}
		return target;
	}
	
	#region Utility
	static void ACHIVEMENT_DEBUG_EDITOR (string msg)
	{
	}

	static void ACHIVEMENT_DEBUG_NOT_EDITOR (string msg)
	{
		ACHIVEMENT_DEBUG (msg);
	}

	/// <summary>
	/// These helpers have empty bodies, so the messages are discarded.
	/// </summary>
	static void ACHIVEMENT_DEBUG (string msg)
	{
	}
	#endregion
}
