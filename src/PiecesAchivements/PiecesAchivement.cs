/*
 * Models one achievement's progress as a current value clamped to a target, and converts it to and
 * from a '#'-separated save string kept in PreviewLabs PlayerPrefs under a key built from its id.
 * ReportProgress decides whether to save locally, report through PiecesSocial to the platform, or
 * both. It records the report time and whether completion has been confirmed. FromSaveString is
 * the only loader: LoadFromPlayerPrefs hands it the stored string, and any malformed field except
 * the time makes it return null. Equality is by id, which is how lists of these find and replace
 * entries.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using PreviewLabs;

namespace PiecesAchivements{
	[Serializable]
	public class PiecesAchivement : IAchievement
	{
		/// <summary>
		/// Used both as the PlayerPrefs key prefix and as the start of the save string, which
		/// FromSaveString checks for.
		/// </summary>
		protected const string _preSaveString = "achivement_";
		
		// Serializable
		[SerializeField][HideInInspector]
		protected double _current = 0.0;
		
		[SerializeField]
		protected double _target = 1.0;

		[SerializeField]
		protected String _id = string.Empty;
		

		[SerializeField][HideInInspector]
		protected DateTime _lastReported = DateTime.MinValue;
		
		[SerializeField][HideInInspector]
		protected bool isHidden = false;
		
		private bool _pendingReportedProgressSucess = false;
		/// <summary>
		/// Value should only be set if this is a new achivement.
		/// Loading other ways.
		/// </summary>
		public bool UsesPlayerPrefs = false;
		
		public bool UsesBufferedReport = false;
		
		public bool OnlyReportWhenCompleted = false;
		
		public PiecesAchivement (string id)
		{
			this._id = id;
		}
		
		public double Current{
			get{return this._current;}
			// Clamps into the range 0 to Target. With Target 4, setting 5 stores 4 and setting -1
			// stores 0.
			set{
				this._current = value;
				if(this._current < 0.0){
					this._current = 0.0;
				}else if(this._current > this._target){
					this._current = this._target;
				}
			}
		}
		
		public double Target{
			get{return _target;}
			set{_target = value;}
		}
		
		public bool HasReportedCompletion {
			get;
			protected set;
		}

		public string PlayerPrefsKey ()
		{
			// The id "abc" gives the key achivement_abc.
			return string.Format("{0}{1}",_preSaveString,this._id).Trim ();
		}
		
		public static string ToSaveString(PiecesAchivement target){
			return target.ToSaveString ();
		}
		
		public string ToSaveString ()	
		{
			// Fields in order are the prefix and id, current and target with four decimals, the
			// hidden flag as t or f, the last report time, the buffered flag and the
			// only-when-completed flag, for example achivement_abc#0.5000#1.0000#f#<time>#t#f.
			// UsesPlayerPrefs and HasReportedCompletion are not stored.
			return string.Format("{0}{1}#{2}#{3}#{4}#{5}#{6}#{7}",
				                     _preSaveString,
				                     this.id,
				                     _current.ToString("F4", CultureInfo.InvariantCulture),
				                     _target.ToString("F4", CultureInfo.InvariantCulture),
				                     this.isHidden?"t":"f",
				                     this._lastReported.ToString("yyyy-MM-dd HH-mm"),
				                     this.UsesBufferedReport?"t":"f",
				                     this.OnlyReportWhenCompleted?"t":"f").Trim();
		}
		
		public static PiecesAchivement FromSaveString (string value)
		{
			string failedPasringLog = string.Format("TumblerAchivement::FromSaveString( \"{0}\") failed to parse !",value);
			if (!value.StartsWith(PiecesAchivement._preSaveString,StringComparison.InvariantCulture)) {
				DEBUG (failedPasringLog);
				return null;
			}
			string id;
			DateTime lastReport;
			double 
				current,
				target;
			bool 
				isHidden, 
				usesBufferedReport, 
				onlyReportWhenCompleted;
			
			
			string valueMinusPre = value.Substring(PiecesAchivement._preSaveString.Length);
			// The id is the text before the first '#', so an id must not contain '#' if it is to
			// load back unchanged.
			int indx = valueMinusPre.IndexOf("#", 0);
			id = valueMinusPre.Substring(0,indx);
			
			if(string.IsNullOrEmpty(id)){
				Debug.LogError (failedPasringLog);
				return null;
			}
			
			valueMinusPre = value.Substring(PiecesAchivement._preSaveString.Length + id.Length);
			
			// What remains starts with '#'. Empty pieces are dropped, so six fields are expected:
			// current, target, hidden, time, buffered and only-when-completed.
			string[] args = valueMinusPre.Split (new char[]{ '#' }, 6, StringSplitOptions.RemoveEmptyEntries);
			
			if (args.Length != 6) {
				Debug.LogError (failedPasringLog + " not all values present.");
				return null;
			}
			
			int i = 0;
			// Only digits and a decimal point are accepted, with invariant formatting, so a sign
			// or a thousands separator makes parsing fail.
			NumberStyles myNumberStyle = NumberStyles.AllowDecimalPoint;
			NumberFormatInfo culture = CultureInfo.InvariantCulture.NumberFormat;
			
			#region Parsing-Values
			string curr = args[i++];
			if(!double.TryParse(curr, myNumberStyle, culture, out current)){
				Debug.LogError (failedPasringLog + " Failed to parse current value " + curr);
				return null;
			}
			DEBUG ("CURRENT read as " + current.ToString("F4"));
			
			string targ = args[i++];
			if(!double.TryParse(targ, myNumberStyle, culture, out target)){
				Debug.LogError (failedPasringLog + " Failed to parse target value.");
				return null;
			}	
			DEBUG ("TARGET read as " + target.ToString("F4"));
			
			string hiddenS = args[i++];
			if(string.Compare(hiddenS, "t")==0){
				isHidden = true;
			}else if(string.Compare(hiddenS, "f")==0){
				isHidden = false;
			}else{
				Debug.LogError (string.Format("{0} Failed to parse isHidden value of \"{1}\".",
				                              failedPasringLog,
				                              hiddenS));
				return null;
			}
			
			string lastReportS = args[i++];
			try{
				lastReport = DateTime.ParseExact(lastReportS, 
					                             "yyyy-MM-dd HH-mm", 
					                              null);
			}catch(Exception e){
				Debug.LogError (string.Format("{0} Failed to parse lastReported value of \"{1}\"\nException: {2}.",
				                              failedPasringLog, 
				                              lastReportS,
				                              e.Message));
				// A bad time, unlike the other fields, does not stop loading: the record takes the
				// current time instead.
				lastReport = DateTime.Now;
			}
			
			string bufferedReports = args[i++];
			if(string.Compare(bufferedReports, "t")==0){
				usesBufferedReport = true;
			}else if(string.Compare(bufferedReports, "f")==0){
				usesBufferedReport = false;
			}else{
				Debug.LogError (string.Format("{0} Failed to parse usesBufferedReport value of \"{1}\".",
					                              failedPasringLog, 
					                              bufferedReports));
				return null;
			}
			
			string onlyReportWhenCompletedS = args[i++];
			if(string.Compare(onlyReportWhenCompletedS, "t")==0){
				onlyReportWhenCompleted = true;
			}else if(string.Compare(onlyReportWhenCompletedS, "f")==0){
				onlyReportWhenCompleted = false;
			}else{
				Debug.LogError (string.Format("{0} Failed to parse onlyReportWhenCompleted value of \"{1}\".",
					                              failedPasringLog, 
					                              onlyReportWhenCompletedS));
				return null;
			}
			
			#endregion
			
			PiecesAchivement load = new PiecesAchivement(id);
			load.lastReportedDate = lastReport;
			// Target is set before Current because Current clamps to Target. In the other order, a
			// saved 3 of 4 would be clamped to the default target of 1.
			load.Target = target;
			load.Current = current;
			load.hidden = isHidden;
			// Confirmed completion is never restored, so a loaded complete achievement is sent to
			// the platform again on its next ReportProgress.
			load.HasReportedCompletion = false;
			load.UsesBufferedReport = usesBufferedReport;
			load.OnlyReportWhenCompleted = onlyReportWhenCompleted;
			// OnlyReportWhenCompleted implies local saving, because UsesPlayerPrefs itself is not
			// in the save string.
			if(onlyReportWhenCompleted){
				load.UsesPlayerPrefs = true;
			}
			return load;
		}
		
		
		
		public static void SaveToPlayerPrefs(PiecesAchivement target){
			target.SaveToPlayerPrefs ();	
		}
		
		public void SaveToPlayerPrefs (){
			if(!UsesPlayerPrefs && !OnlyReportWhenCompleted){
				DEBUG(string.Format("The achivement \"{0}\" is not supposed to be saved to PlayerPrefs", id));	
			}
			
			if (string.IsNullOrEmpty (this._id)) {
				DEBUG ("ID is null or empty, will not save this achivement.");
				return;	
			}
			string savePrefsKey = this.PlayerPrefsKey ();
			string saveValue = this.ToSaveString ();
			DEBUG (string.Format("Saving achivement \"{0}\" with value \"{1}\"",savePrefsKey,saveValue));
			PreviewLabs.PlayerPrefs.SetString (savePrefsKey, saveValue);
			PreviewLabs.PlayerPrefs.Flush ();
		}
		
		public static PiecesAchivement LoadFromPlayerPrefs(PiecesAchivement target){
			return LoadFromPlayerPrefs (target.PlayerPrefsKey ());
		}
		public static PiecesAchivement LoadFromPlayerPrefs (string key)
		{
			// A missing key reads as empty and gives null. A present but malformed string also
			// gives null, through FromSaveString.
			string loadValue = PreviewLabs.PlayerPrefs.GetString (key, string.Empty).Trim();
			if (string.IsNullOrEmpty (loadValue)) {
				DEBUG (string.Format("Achivement \"{0}\" was not found in playerPrefs !", key));
				return null;
			}
			DEBUG (string.Format("Loaded achivement \"{0}\" with value \"{1}\"",key,loadValue));
			return PiecesAchivement.FromSaveString(loadValue);
		}
		
		public void ReportProgress(Action<bool> callback){
			// An incomplete only-when-completed achievement is saved locally and reported to the
			// caller as a success without contacting the platform. Once it is complete, it falls
			// through and is reported.
			if(this.OnlyReportWhenCompleted){
				this._lastReported = DateTime.Now;
				SaveToPlayerPrefs ();
				if(!this.completed){
					DEBUG (this.id+" will save to playerprefs instead of reporting since it's progress of "+this.percentCompleted.ToString("F2")+"% is less than 100% and OnlyReportWhenCompleted is set to true !");
					callback(true);
					return;
				}
			}
			if(this.completed && this.HasReportedCompletion){
				DEBUG (this.id+"Had already been completed !");
				callback(true);
				return;
			}
			// Reset before each report so that a result from an earlier report is not passed on.
			this._pendingReportedProgressSucess = false;
			// Progress is sent as a percentage: 3 of 4 sends 75.
			PiecesSocial.Instance
				.ReportProgress(id, percentCompleted, delegate (bool result) {
					this._pendingReportedProgressSucess = result;
					// On success the report time is stamped, a local copy is saved where local
					// saving applies, and a complete achievement is marked as confirmed. A failed
					// report of a complete achievement clears that mark, so it will be sent again.
					if (this._pendingReportedProgressSucess){
						this._lastReported = DateTime.Now;
						if(UsesPlayerPrefs||OnlyReportWhenCompleted){
							DEBUG (this.id+" will be saved to playerprefs");
							SaveToPlayerPrefs ();
						}
						if(this.completed){
							this.HasReportedCompletion = true;
						}
					}else if(this.completed){
						this.HasReportedCompletion = false;
					}
				});
			// The caller receives the flag as it stands when the platform call returns, which is
			// false if the callback has not run yet.
			callback(_pendingReportedProgressSucess);
		}
		
		#region IAchivement implementation
		public bool completed{
			get{ return this._current >= this._target;}
		}
		
		public bool hidden {
			get{return this.isHidden;}
			set{this.isHidden = value;}
		}
		
		public string id {
			get{return this._id;}
			set{this._id = value;}
		}
		
		public DateTime lastReportedDate {
			get{return this._lastReported;}
			set{this._lastReported = value;}
		}
		
		public double percentCompleted {
			// Computed as current/target×100, so 3 of 4 gives 75. The setter writes _current
			// directly, without the clamp that Current applies, so 150 with target 4 stores 6.
			get{return this._current/this._target*100.0;}
			set{this._current = value/100.0*this._target;}
		}
		#endregion
	
		public override bool Equals (object obj)
		{
			PiecesAchivement a = obj as PiecesAchivement;
			if(a == null){
				return false;	
			}
			// Two achievements are equal when their ids compare equal; progress and flags are
			// ignored.
			if(string.Compare(this.id,a.id) == 0){
				return true;	
			}
			return false;
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
		
		static protected void DEBUG (string msg)
		{
		}
	}
}
