// Engine stand-in: UnityEngine.Social and the UnityEngine.SocialPlatforms interfaces the scripts use
// (ISocialPlatform, ILocalUser, IUserProfile, IAchievement, IAchievementDescription, IScore, ILeaderboard).
// There is no sign-in service behind it, only a local one: the local user (id "local", user name
// "Player") always authenticates successfully. While it is signed in, reported achievement progress
// and leaderboard scores are kept in memory for the run (each report logs what is kept) and loaded
// back from there; while it is signed out, reports answer false and loads answer nothing. Callbacks
// are invoked synchronously, before the call returns. Social.Reset() drops the kept data and signs
// the user out.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		/// <summary>Progress as a percentage, 100 meaning complete.</summary>
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}

	/// <summary>No member of a description is used by the scripts; they only pass the arrays on.</summary>
	public interface IAchievementDescription
	{
	}

	public interface IScore
	{
		void ReportScore(Action<bool> callback);
		string leaderboardID { get; set; }
		long value { get; set; }
		DateTime date { get; }
		string formattedValue { get; }
		string userID { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		void LoadScores(Action<bool> callback);
		string id { get; set; }
		IScore[] scores { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	/// <summary>
	/// The social API with a local, in-memory platform. Achievement progress is kept per id as a
	/// percentage from 0 to 100 and never goes down: a lower report is accepted (true) but keeps
	/// the higher value. A leaderboard keeps the local user's best (highest) score per id.
	/// </summary>
	public static class Social
	{
		private const string LocalUserId = "local";
		private const string LocalUserName = "Player";

		private static readonly object _lock = new object();
		private static readonly LocalUser _localUser = new LocalUser();

		// Achievement id -> kept progress, and the ids in the order they were first reported.
		private static readonly Dictionary<string, AchievementRecord> _achievements = new Dictionary<string, AchievementRecord>();
		private static readonly List<string> _achievementOrder = new List<string>();

		// Leaderboard id -> the local user's best reported score.
		private static readonly Dictionary<string, ScoreRecord> _scores = new Dictionary<string, ScoreRecord>();

		public static ILocalUser localUser
		{
			get { return _localUser; }
		}

		/// <summary>Drops all kept progress and scores and signs the local user out (a fresh start).</summary>
		public static void Reset()
		{
			lock (_lock)
			{
				_achievements.Clear();
				_achievementOrder.Clear();
				_scores.Clear();
				_localUser.authenticated = false;
			}
		}

		public static IAchievement CreateAchievement()
		{
			return new Achievement(string.Empty, 0.0, DateTime.MinValue);
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> found = new List<IUserProfile>();
			if (SignedIn("LoadUsers") && userIDs != null)
			{
				// The local user is the only one known.
				foreach (string userID in userIDs)
				{
					if (string.Equals(userID, LocalUserId, StringComparison.Ordinal))
						found.Add(_localUser);
				}
			}
			if (callback != null)
				callback(found.ToArray());
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = false;
			if (SignedIn("ReportProgress"))
			{
				if (string.IsNullOrEmpty(achievementID) || double.IsNaN(progress))
				{
					Debug.Log("Social.ReportProgress: refused progress " + progress.ToString(CultureInfo.InvariantCulture)
						+ " for achievement \"" + achievementID + "\".");
				}
				else
				{
					double percent = Math.Max(0.0, Math.Min(100.0, progress));
					lock (_lock)
					{
						AchievementRecord record;
						if (!_achievements.TryGetValue(achievementID, out record))
						{
							record = new AchievementRecord();
							_achievements.Add(achievementID, record);
							_achievementOrder.Add(achievementID);
						}
						if (percent > record.percent)
							record.percent = percent;
						record.lastReported = DateTime.Now;
						Debug.Log("Social.ReportProgress: " + achievementID + " kept at " + record.percent.ToString(CultureInfo.InvariantCulture) + "%.");
					}
					ok = true;
				}
			}
			if (callback != null)
				callback(ok);
		}

		/// <summary>No descriptions are kept by the local platform, so this always answers an empty array.</summary>
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			SignedIn("LoadAchievementDescriptions");
			if (callback != null)
				callback(new IAchievementDescription[0]);
		}

		/// <summary>Answers a fresh copy of every achievement reported in this run, in first-report order.</summary>
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> loaded = new List<IAchievement>();
			if (SignedIn("LoadAchievements"))
			{
				lock (_lock)
				{
					foreach (string achievementID in _achievementOrder)
					{
						AchievementRecord record = _achievements[achievementID];
						loaded.Add(new Achievement(achievementID, record.percent, record.lastReported));
					}
				}
			}
			if (callback != null)
				callback(loaded.ToArray());
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = false;
			if (SignedIn("ReportScore"))
			{
				if (string.IsNullOrEmpty(board))
				{
					Debug.Log("Social.ReportScore: refused score " + score.ToString(CultureInfo.InvariantCulture) + " without a leaderboard id.");
				}
				else
				{
					lock (_lock)
					{
						ScoreRecord record;
						if (!_scores.TryGetValue(board, out record))
						{
							record = new ScoreRecord { value = score, date = DateTime.Now };
							_scores.Add(board, record);
						}
						else if (score > record.value)
						{
							record.value = score;
							record.date = DateTime.Now;
						}
						Debug.Log("Social.ReportScore: " + board + " kept at " + record.value.ToString(CultureInfo.InvariantCulture) + ".");
					}
					ok = true;
				}
			}
			if (callback != null)
				callback(ok);
		}

		/// <summary>Answers the local user's kept score on the board (rank 1), or an empty array.</summary>
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			IScore[] loaded = new IScore[0];
			if (SignedIn("LoadScores"))
			{
				IScore own = LocalScore(leaderboardID);
				if (own != null)
					loaded = new IScore[] { own };
			}
			if (callback != null)
				callback(loaded);
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Social.ShowAchievementsUI: the achievements screen would be shown.");
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social.ShowLeaderboardUI: the leaderboard screen would be shown.");
		}

		#region Local platform

		private static bool SignedIn(string operation)
		{
			if (_localUser.authenticated)
				return true;
			Debug.Log("Social." + operation + ": the local user is not signed in.");
			return false;
		}

		private static Score LocalScore(string leaderboardID)
		{
			if (string.IsNullOrEmpty(leaderboardID))
				return null;
			lock (_lock)
			{
				ScoreRecord record;
				if (!_scores.TryGetValue(leaderboardID, out record))
					return null;
				return new Score(leaderboardID, record.value, record.date, LocalUserId, 1);
			}
		}

		private sealed class AchievementRecord
		{
			public double percent;
			public DateTime lastReported;
		}

		private sealed class ScoreRecord
		{
			public long value;
			public DateTime date;
		}

		private sealed class LocalUser : ILocalUser
		{
			public bool authenticated;

			public string userName { get { return LocalUserName; } }
			public string id { get { return LocalUserId; } }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				if (callback != null)
					callback(true);
			}
		}

		private sealed class Achievement : IAchievement
		{
			public Achievement(string id, double percentCompleted, DateTime lastReportedDate)
			{
				this.id = id;
				this.percentCompleted = percentCompleted;
				this.lastReportedDate = lastReportedDate;
			}

			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public bool hidden { get { return false; } }
			public DateTime lastReportedDate { get; private set; }

			public void ReportProgress(Action<bool> callback)
			{
				Social.ReportProgress(id, percentCompleted, delegate(bool result) {
					if (result)
						lastReportedDate = DateTime.Now;
					if (callback != null)
						callback(result);
				});
			}
		}

		private sealed class Score : IScore
		{
			public Score(string leaderboardID, long value, DateTime date, string userID, int rank)
			{
				this.leaderboardID = leaderboardID;
				this.value = value;
				this.date = date;
				this.userID = userID;
				this.rank = rank;
			}

			public string leaderboardID { get; set; }
			public long value { get; set; }
			public DateTime date { get; private set; }
			public string formattedValue { get { return value.ToString(CultureInfo.InvariantCulture); } }
			public string userID { get; private set; }
			public int rank { get; private set; }

			public void ReportScore(Action<bool> callback)
			{
				Social.ReportScore(value, leaderboardID, callback);
			}
		}

		private sealed class Leaderboard : ILeaderboard
		{
			public Leaderboard()
			{
				id = string.Empty;
				scores = new IScore[0];
			}

			public string id { get; set; }
			public IScore[] scores { get; private set; }

			/// <summary>
			/// Fills scores from what was reported under this board's id. Answers false, leaving them
			/// empty, when signed out or when the board has no id.
			/// </summary>
			public void LoadScores(Action<bool> callback)
			{
				bool ok = false;
				scores = new IScore[0];
				if (SignedIn("ILeaderboard.LoadScores"))
				{
					if (string.IsNullOrEmpty(id))
					{
						Debug.Log("Social: ILeaderboard.LoadScores on a board without an id.");
					}
					else
					{
						Score own = LocalScore(id);
						if (own != null)
						{
							scores = new IScore[] { own };
						}
						ok = true;
					}
				}
				if (callback != null)
					callback(ok);
			}
		}

		#endregion
	}
}
