/*
 * Keeps each floor's per-level progress (high score, grade, cleared flag and special-condition
 * flag) in a static table keyed by floor key. It stores that progress as strings of two characters
 * per level in PlayerPrefs and pushes scores and achievement progress to the social layer.
 * saveLevel merges one result into memory through internalSaveLevel. saveToDisk then rewrites
 * every floor's string, reports each known floor's summed high scores to that floor's leaderboard,
 * and reports the grand total. loadFromDisk decodes a floor string back through internalSaveLevel,
 * so loading only raises what memory already holds. The getters grow the table on demand, and
 * leaderboards and last-reported scores exist only in static memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PreviewLabs;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

//-----------------------------------------------------------------------------
internal class LevelSave
{
	/// <summary>
	/// Best score for the level. internalSaveLevel only ever raises it, and it is stored on disk in
	/// units of 100.
	/// </summary>
	public int _highScore;
	/// <summary>
	/// Set once the level is cleared; no path here sets it back to false.
	/// </summary>
	public bool _isCleared;
	/// <summary>
	/// Like _isCleared, this can be set but is never unset here.
	/// </summary>
	public bool _specialCondition;
	/// <summary>
	/// Medal count. It only rises, and it survives the save string only while it stays at 8 or
	/// below, because grade plus 1 must stay under 10.
	/// </summary>
	public int _grade;
	
	
	/// <summary>
	/// Leaves every field at its default of 0 or false, which is what an unplayed level reads as.
	/// </summary>
	public LevelSave()
	{
		
	}
}

//-----------------------------------------------------------------------------

public static class SaveSystem
{
    /// <summary>
    /// Each level takes exactly this many characters in a floor's save string: one for the grade
    /// and flags, and one for the score in hundreds.
    /// </summary>
    private const int SAVE_CHARS_PER_LEVEL = 2;
    /// <summary>
    /// Added to each encoded value, so a value of 0 is stored as '!' (code 33).
    /// </summary>
    private const int ASCII_OFFSET = '!';

    /// <summary>
    /// Leaderboard that receives the sum of every level's high score across all floors.
    /// </summary>
    private const string Leaderboard_ID_Total = "grp.totalscore_g";

    /// <summary>
    /// key = file key (floor1, floor2... etc...)
    /// value = array of levelSave.
    /// </summary>
    private static Hashtable _levelCollectionSaves = new Hashtable();

    /// <summary>
    /// IDs of all the achievements which should be reported when some points are gained.
    /// </summary>
    private static readonly List<string> PointAchivementsIDs = new List<string>()
    {
        "grp.points100k",
        "grp.points200k",
        "grp.points400k",
        "grp.points700k",
        "grp.points1m"            
    };

    /// <summary>
    /// IDs of all the achievements which should be reported when stars are collected.
    /// </summary>
    static readonly List<string> StarsAchivementsIDs = new List<string>()
    {
        "grp.earn50stars",
        "grp.earn100stars",
        "grp.earn200stars",
        "grp.earn400stars"
    };

    /// <summary>
    /// IDs of all the leaderboards for each floor.
    /// </summary>
    static readonly string[] Leaderboard_ID_Floors = 
    {
        "grp.leaderboardFloor1",
        "grp.leaderboardFloor2",
        "grp.leaderboardFloor3"
    };

    /// <summary>
    /// Keys of the floors whose scores go to the leaderboards above, in the same order.
    /// </summary>
    static readonly string[] Leaderboard_Floor_Keys = { "floor1", "floor2", "floor3" };

    /// <summary>
    /// The total leaderboard. It is created on the first UpdateLeaderboard_Total call and stays
    /// null until then, or if creation gives null.
    /// </summary>
    private static UnityEngine.SocialPlatforms.ILeaderboard _leaderBoard = null;
    /// <summary>
    /// Last total score reported this session. It is kept only in memory, so after a restart the
    /// first total that passes the guards is always sent.
    /// </summary>
    private static TumblerTotalScore _currentTotalScore = null;

    /// <summary>
    /// This is a holder for all leaderboards, for each floor.
    /// </summary>
    private static UnityEngine.SocialPlatforms.ILeaderboard[] _leaderBoards_Floor = new UnityEngine.SocialPlatforms.ILeaderboard[Leaderboard_ID_Floors.Length];
    /// <summary>
    /// This is a holder for all current score for each floor, for each floor.
    /// </summary>
    private static TumblerTotalScore[] _currentTotalScore_Floor = new TumblerTotalScore[Leaderboard_ID_Floors.Length];

    /// <summary>
    /// Updates the total leaderboard for all levels/floors combined
    /// </summary>
    /// <param name="newTotalScore"></param>
    public static void UpdateLeaderboard_Total(int newTotalScore)
    {
        // The leaderboard is created on first use. The non-positive-score check in the else branch
        // only applies once a leaderboard exists, so the call that creates it goes on even with a
        // score of 0.
        if (_leaderBoard == null)
        {
            try
            {
                TryLoadLeaderboard_Total();
            }
            catch (Exception e)
            {
                // An exception during creation is logged, and the update ends without reporting.
                DEBUG_SOCIAL(string.Format("Error in SaveSystem::UpdateLeaderboard_Total() when Loading Leaderboard.\nMessage: {0}\nStacktrace: {1}\n",
                        e.Message,
                        e.StackTrace));
                return;
            }
        }
        else if (newTotalScore <= 0)
        {
            return;
        }

        // Checked again because TryLoadLeaderboard_Total returns without throwing when
        // CreateLeaderboard gives null.
        if(_leaderBoard == null)
        {
            DEBUG_SOCIAL("SaveSystem::UpdateLeaderboard_Total() => Leaderboard is NULL !");
            return;
        }


        // Reports only when nothing has been reported yet or the new total beats the cached one.
        // For example, with 12000 cached, a new total of 11500 sends nothing.
        bool willUpdate = false;
        if (_currentTotalScore == null)
        {
            DEBUG_SOCIAL("SaveSystem::UpdateLeaderboard_Total() => No current score exists creating new.");
            willUpdate = true;
        }
        else if (_currentTotalScore.value < newTotalScore)
        {
            DEBUG_SOCIAL(string.Format("SaveSystem::UpdateLeaderboard_Total() => current score of {0} is less, will update.", _currentTotalScore.value));
            willUpdate = true;
        }
        else
        {
            DEBUG_SOCIAL(string.Format("SaveSystem::UpdateLeaderboard_Total() => current score of {0} is better, no need to report.", _currentTotalScore.value));
        }

        if (willUpdate)
        {
            // Points achievement progress is pushed before the score, and only when the total
            // improved.
            UpdatePointsAchivements(newTotalScore);
            // The cache is replaced before reporting, so even a report that fails counts as the
            // best value, and equal or lower totals are not sent again this session.
            _currentTotalScore = new TumblerTotalScore(newTotalScore, 0, string.Empty);
            try
            {
                // UserScoreReported receives the success flag. An exception here is logged and
                // swallowed.
                _currentTotalScore.ReportScore(UserScoreReported);
            }
            catch (Exception e)
            {
                DEBUG_SOCIAL(string.Format("Error in SaveSystem::UpdateLeaderboard_Total() when reporting score.\nMessage: {0}\nStacktrace: {1}\n",
                        e.Message,
                        e.StackTrace));
            }
        }
    }

    /// <summary>
    /// The total leaderboard
    /// </summary>
    public static UnityEngine.SocialPlatforms.ILeaderboard LeaderBoard { get { return _leaderBoard; } }

    /// <summary>
    /// Called back by TryLoadLeaderboard_Total() when the scores have been loaded.
    /// Takes a argument indicating if the load was successful (true) or not (false)
    /// </summary>
    /// <param name="result"></param>
    static void DidLoadLeaderboard_Total(bool result)
    {
        // Runs when LoadScores completes and only logs; the scores are read from _leaderBoard
        // after the load.
        DEBUG_SOCIAL(string.Format("SaveSystem::DidLoadLeaderboard_Total()\nResult = {0}.\nReceived {1} scores\n",
            result ? "TRUE" : "FALSE",
            _leaderBoard.scores.Length));
    }

    /// <summary>
    /// Will try to load the total leaderboard from the social platform
    ///  The callback for this method is DidLoadLeaderboard_Total(bool result)
    /// </summary>
    public static void TryLoadLeaderboard_Total()
    {
        DEBUG_SOCIAL("SaveSystem::TryLoadLeaderboard_Total() => About to load leaderboard with ID " + Leaderboard_ID_Total);
        // The field is assigned before loading, so UpdateLeaderboard_Total sees a leaderboard
        // object even while its scores are still loading.
        _leaderBoard = PiecesSocial.CreateLeaderboard(Leaderboard_ID_Total);

        if (_leaderBoard == null)
        {
            DEBUG_SOCIAL("FAIL: Leaderboard is NULL !");
            return;
        }

        // LoadScores reports back through the callback, and this method returns without waiting
        // for it.
        _leaderBoard.LoadScores(result =>
        {
            DidLoadLeaderboard_Total(result);
        });
    }

    /// <summary>
    /// Get all loaded leaderboards for all floors.
    /// </summary>
    public static UnityEngine.SocialPlatforms.ILeaderboard[] LeaderBoards_Floor { get { return _leaderBoards_Floor; } }

    /// <summary>
    /// Called back by TryLoadLeaderboard_Floor() when the scores have been loaded.
    /// Takes a argument indicating if the load was successful (true) or not (false)
    /// </summary>
    /// <param name="result"></param>
    static void DidLoadLeaderboard_Floor(bool result)
    {
        // Only logs; the loaded scores stay on the matching entry of _leaderBoards_Floor.
        DEBUG_SOCIAL(string.Format("SaveSystem::DidLoadLeaderboard_Floor()\nResult = {0}.\n",
            result ? "TRUE" : "FALSE"));
    }

    /// <summary>
    /// Checks the floor leaderboard ID array to get the index of the one matching the param.
    /// </summary>
    /// <param name="floorLeaderboardID"></param>
    /// <returns></returns>
    private static int GetFloorLeaderboardIndex(string floorLeaderboardID)
    {
        // A null or empty ID gives -1, the same value as an unknown ID, so callers need only one
        // check.
        if (string.IsNullOrEmpty(floorLeaderboardID))
        {
            DEBUG_SOCIAL("SaveSystem::GetFloorLeaderboardIndex() => Failed due to null or empty ID !");
            return -1;
        }

        int id_index = -1;
        for (int i = 0; i < Leaderboard_ID_Floors.Length; ++i)
        {
            // A result of 0 means the strings are equal under string.Compare's default
            // case-sensitive comparison. The first matching position wins.
            if (string.Compare(Leaderboard_ID_Floors[i], floorLeaderboardID) == 0)
            {
                id_index = i;
                break;
            }
        }
        // The position in Leaderboard_ID_Floors also indexes _leaderBoards_Floor and
        // _currentTotalScore_Floor. For example, "grp.leaderboardFloor2" gives 1.
        return id_index;
    }

    /// <summary>
    /// Trys to load the specific leaderboard managed by SaveSystem::LeaderBoards_Floor
    /// </summary>
    /// <param name="floorLeaderboardID">Floor leaderboard ID, e.g.: "grp.leaderboardFloor1"</param>
    public static void TryLoadLeaderboard_Floor(string floorLeaderboardID)
    {
        int id_index = GetFloorLeaderboardIndex(floorLeaderboardID);
        if (id_index == -1)
        {
            DEBUG_SOCIAL("SaveSystem::TryLoadLeaderboard_Floor() => Failed due to \"" + floorLeaderboardID + "\" not being defined !");
            return;
        }

        DEBUG_SOCIAL("SaveSystem::TryLoadLeaderboard_Floor() => About to load leaderboard with ID " + floorLeaderboardID);
        // Stored in the slot that matches the ID's position, replacing any leaderboard already
        // created for that floor.
        _leaderBoards_Floor[id_index] = PiecesSocial.CreateLeaderboard(floorLeaderboardID);

        if (_leaderBoards_Floor[id_index] == null)
        {
            DEBUG_SOCIAL("FAIL: Leaderboard is NULL !");
            return;
        }

        // Asynchronous like the total load; DidLoadLeaderboard_Floor only logs the outcome.
        _leaderBoards_Floor[id_index].LoadScores(result =>
        {
            DidLoadLeaderboard_Floor(result);
        });
    }

    /// <summary>
    /// Updates the leaderboard for floor with provided ID
    /// </summary>
    /// <param name="floorLeaderboardID">Floor leaderboard ID, e.g.: "grp.leaderboardFloor1"</param>
    /// <param name="newTotalScore"></param>
    public static void UpdateLeaderboard_Floor(string floorLeaderboardID, int newTotalScore)
    {
        // Same flow as UpdateLeaderboard_Total, but per floor: look up the index, create the
        // leaderboard lazily, compare with that floor's cached score, then report.
        int id_index = GetFloorLeaderboardIndex(floorLeaderboardID);
        if (id_index == -1)
        {
            DEBUG_SOCIAL("SaveSystem::UpdateLeaderboard_Floor() => Failed due to \"" + floorLeaderboardID + "\" not being defined !");
            return;
        }

        // As with the total, the non-positive-score guard is skipped on the call that creates this
        // floor's leaderboard.
        if (_leaderBoards_Floor[id_index] == null)
        {
            try
            {
                TryLoadLeaderboard_Floor(floorLeaderboardID);
            }
            catch (Exception e)
            {
                DEBUG_SOCIAL(string.Format("Error in SaveSystem::TryLoadLeaderboard_Floor() when Loading Leaderboard for floor.\nMessage: {0}\nStacktrace: {1}\n",
                        e.Message,
                        e.StackTrace));
                return;
            }
        }
        else if (newTotalScore <= 0)
        {
            return;
        }

        // Covers the case where TryLoadLeaderboard_Floor returned early because CreateLeaderboard
        // gave null.
        if(_leaderBoards_Floor[id_index] == null)
        {
            DEBUG_SOCIAL("SaveSystem::UpdateLeaderboard_Floor() => Leaderboard is NULL !");
            return;
        }


        // For example, with 3000 cached for this floor, a new sum of 4200 reports 4200, while a
        // new sum of 3000 reports nothing.
        bool willUpdate = false;
        if (_currentTotalScore_Floor[id_index] == null)
        {
            DEBUG_SOCIAL("SaveSystem::UpdateLeaderboard_Floor() => No current score exists creating new.");
            willUpdate = true;
        }
        else if (_currentTotalScore_Floor[id_index].value < newTotalScore)
        {
            DEBUG_SOCIAL(string.Format("SaveSystem::UpdateLeaderboard_Floor() => current score of {0} is less, will update.", _currentTotalScore_Floor[id_index].value));
            willUpdate = true;
        }
        else
        {
            DEBUG_SOCIAL(string.Format("SaveSystem::UpdateLeaderboard_Floor() => current score of {0} is better, no need to report.", _currentTotalScore_Floor[id_index].value));
        }

        if (willUpdate)
        {
            // Unlike the total path, no points achievements are updated here.
            _currentTotalScore_Floor[id_index] = new TumblerTotalScore(newTotalScore, 0, string.Empty);
            // Points this score object at the floor's own leaderboard ID.
            _currentTotalScore_Floor[id_index].leaderboardID = floorLeaderboardID;
            try
            {
                _currentTotalScore_Floor[id_index].ReportScore(UserScoreReported);
            }
            catch (Exception e)
            {
                DEBUG_SOCIAL(string.Format("Error in SaveSystem::UpdateLeaderboard_Floor() when reporting score.\nMessage: {0}\nStacktrace: {1}\n",
                        e.Message,
                        e.StackTrace));
            }
        }
    }

    //
    // Updates all achievements which should be reported when points are collected
    //  You typically will not use this method outside of UpdateLeaderboard_Total()
    //
    static void UpdatePointsAchivements(int newTotalScore)
    {
        // A total of zero skips every achievement; negative totals still go through the loop.
        if (0 != newTotalScore)
        {
            PiecesAchivements.PiecesAchivement achivement = null;
            double percentDone = 0;
            // Converted to double so the ratio below is not integer division.
            double dNewTotalScore = newTotalScore;
            for (int i = 0; i < PointAchivementsIDs.Count; i++)
            {
                string id = PointAchivementsIDs[i];
                achivement = PiecesSocial.Instance.FindAchivement(id);
                if (achivement != null)
                {
                    // For example, a total of 150000 against a target of 200000 gives 75.0. A
                    // total above the target gives more than 100.
                    percentDone = (dNewTotalScore / achivement.Target) * 100.0;
                    DEBUG_SOCIAL(achivement.id + "-achivement will update from " + achivement.percentCompleted.ToString("F2") + "% to " + percentDone.ToString("F2") + "%");
                    // Only rising progress is reported, so a lower total never pushes an
                    // achievement back.
                    if (percentDone > achivement.percentCompleted)
                    {
                        PiecesSocial.Instance.UpdateAndReport(id, percentDone, true);
                    }
                }
            }
        }
    }
    //
    // Will be called back when the score has been reported
    //
    static void UserScoreReported(bool result)
    {
        // Shared callback for both total and floor reports; it only logs.
        DEBUG_SOCIAL("SaveSystem::UserScoreReported() social reporting was " + (result ? "SUCCESSFUL" : "UNSUCCESSFUL"));
    }

    private static void enlargeLevelSaveArrayIfNeeded(string requestedLevelCollectionKey, int requestedLevelIndex)
    {
        // A missing key gets an array just long enough for the requested index.
        if (!_levelCollectionSaves.ContainsKey(requestedLevelCollectionKey))
        {
            _levelCollectionSaves.Add(requestedLevelCollectionKey, new LevelSave[requestedLevelIndex + 1]);
        }

        LevelSave[] levelSaves = (_levelCollectionSaves[requestedLevelCollectionKey] as LevelSave[]);
        // Grows the array to exactly requestedLevelIndex + 1 and keeps existing entries in place.
        // For example, length 3 and index 5 give length 6, with entries 0 to 2 carried over.
        if (levelSaves.Length <= requestedLevelIndex)
        {
            LevelSave[] oldLevelSaves = levelSaves;
            levelSaves = new LevelSave[requestedLevelIndex + 1];
            oldLevelSaves.CopyTo(levelSaves, 0);
        }

        // Fills every gap up to the index, so stored arrays never hold null entries; saveToDisk
        // reads each level without a null check.
        for (int i = 0; i <= requestedLevelIndex; ++i)
        {
            if (levelSaves[i] == null)
            {
                levelSaves[i] = new LevelSave();
            }
        }

        // Written back because growing creates a new array that the table does not hold yet.
        _levelCollectionSaves[requestedLevelCollectionKey] = levelSaves;
    }

    /// <summary>
    /// Saves to the in-memory data structure and then to disk
    /// </summary>
    /// <param name="levelCollectionKey"></param>
    /// <param name="levelIndex"></param>
    /// <param name="score"></param>
    /// <param name="grade"></param>
    /// <param name="specialConditionCleared"></param>
    /// <param name="isCleared"></param>
    public static void saveLevel(string levelCollectionKey, int levelIndex, int score = 0, int grade = 0, bool specialConditionCleared = false, bool isCleared = true)
    {
        // Merges into memory first, so the disk write below includes this result.
        internalSaveLevel(levelCollectionKey, levelIndex, score, grade, specialConditionCleared, isCleared);

        // Rewrites every floor in the table, not just this one, and triggers all the leaderboard
        // updates.
        saveToDisk();
    }

    /// <summary>
    /// Saves the level to the in-memory data structure.
    /// </summary>
    /// <param name="levelCollectionKey">Floor key string</param>
    /// <param name="levelIndex">Index of level on the floor</param>
    /// <param name="score">Highest score achieved on the level</param>
    /// <param name="grade">Amount of medals achieved</param>
    /// <param name="specialConditionCleared">True if special condition completed</param>
    /// <param name="isCleared">True if level has been completed</param>
    private static void internalSaveLevel(string levelCollectionKey, int levelIndex, int score, int grade, bool specialConditionCleared, bool isCleared)
    {
        // Makes sure the slot exists before it is read on the next line.
        enlargeLevelSaveArrayIfNeeded(levelCollectionKey, levelIndex);

        LevelSave save = (_levelCollectionSaves[levelCollectionKey] as LevelSave[])[levelIndex];

        // Clearing is one-way: passing isCleared false leaves an earlier clear in place.
        if (isCleared)
        {
            save._isCleared = true;
            // This also runs for each cleared level during loadFromDisk, so floor completion
            // achievements can be reported while loading.
            bool isAllClearOnFloor = LevelCollectionManager.Instance.GetIsAllClearOnFloor(levelCollectionKey);
            if (isAllClearOnFloor)
            {
                string _realName = LevelCollectionManager.Instance.RealNameFromFileName(levelCollectionKey);
                if (!string.IsNullOrEmpty(_realName))
                {
                    // Trimmed and lower-cased so the display name can equal the lower-case
                    // literals below regardless of spacing or capitals.
                    _realName = _realName.Trim().ToLower();
                    if (0 == string.Compare(_realName, "tumble beginnings"))
                    {
                        DEBUG_SOCIAL_EDITOR("On handheld the player would now recive the \"Mostly grounded\" achivement !");
                        // Completion achievements are reported with a progress value of 1 and
                        // false as the third argument, unlike the percentage-based ones, which
                        // pass true.
                        PiecesSocial.Instance.UpdateAndReport("grp.finishFloor1", 1, false);
                    }
                    else if (0 == string.Compare(_realName, "fire in da house"))
                    {
                        DEBUG_SOCIAL_EDITOR("On handheld the player would now recive the \"Room with a view\" achivement !");
                        PiecesSocial.Instance.UpdateAndReport("grp.finishFloor2", 1, false);
                    }
                    else if (0 == string.Compare(_realName, "askewer sewer"))
                    {
                        DEBUG_SOCIAL_EDITOR("On handheld the player would now recive the \"Entering stratosphere\" achivement !");
                        PiecesSocial.Instance.UpdateAndReport("grp.finishFloor3", 1, false);
                    }
                }
            }
        }

        // Scores only ratchet upward; an equal or lower score changes nothing.
        if (score > save._highScore)
        {
            save._highScore = score;
        }

        // Star achievements and the perfect-floor check run only when the grade improves, and that
        // includes improvements that come from loadFromDisk.
        if (grade > save._grade)
        {
            save._grade = grade;
            double totalStars = LevelCollectionManager.Instance.GetTotalNumberOfCollectedStars() + (save._grade - grade);
            {
                PiecesAchivements.PiecesAchivement achivement = null;
                double percentDone = 0;
                for (int i = 0; i < StarsAchivementsIDs.Count; i++)
                {
                    string id = StarsAchivementsIDs[i];
                    achivement = PiecesSocial.Instance.FindAchivement(id);
                    if (achivement != null)
                    {
                        // For example, 30 stars against a target of 50 gives 60.0. Unlike the
                        // points achievements, this is reported without comparing it to the
                        // current progress.
                        percentDone = (totalStars / (achivement.Target)) * 100.0;
                        DEBUG_SOCIAL_EDITOR(string.Format("On handheld the player would now update the following achivement: \"{0}\" TO {1}", id, percentDone));
                        PiecesSocial.Instance.UpdateAndReport(id, percentDone, true);
                    }
                }
            }

            string floorRealName = string.Empty;
            // A result of -1 skips the perfect-floor checks. floorRealName is filled in but not
            // used here.
            int percentCompleted_MedalCollection = LevelCollectionManager.Instance.GetMedalCollectionPercentageOnFloor(levelCollectionKey, out floorRealName);
            if (-1 != percentCompleted_MedalCollection)
            {
                if (percentCompleted_MedalCollection >= 100)
                {
                    // Matched on the raw floor key, not on the display name as in the completion
                    // check above.
                    if (0 == string.Compare(levelCollectionKey, "floor1"))
                    {
                        DEBUG_SOCIAL_EDITOR("On handheld the player would now recive the \"Perfect floor 1\" achivement !");
                        PiecesSocial.Instance.UpdateAndReport("grp.perfectFloor1", 1, false);
                    }
                    else if (0 == string.Compare(levelCollectionKey, "floor2"))
                    {
                        DEBUG_SOCIAL_EDITOR("On handheld the player would now recive the \"Perfect floor 2\" achivement !");
                        PiecesSocial.Instance.UpdateAndReport("grp.perfectFloor2", 1, false);
                    }
                    else if (0 == string.Compare(levelCollectionKey, "floor3"))
                    {
                        DEBUG_SOCIAL_EDITOR("On handheld the player would now recive the \"Perfect floor 3\" achivement !");
                        PiecesSocial.Instance.UpdateAndReport("grp.perfectFloor3", 1, false);
                    }
                }
            }
        }

        // Like clearing, the special condition can be set but never unset here.
        if (specialConditionCleared)
        {
            save._specialCondition = true;
        }
    }

    /// <summary>
    /// Saves all levels in the in-memory data structure to disk
    /// </summary>
    public static void saveToDisk()
    {
        // totalScore runs across all floors, while floorScore is reset after each floor.
        int totalScore = 0;
        int floorScore = 0;
        int floorIndex = 0;
        // Hashtable enumeration order is not fixed, so floors are written and reported in no set
        // order. Each floor's own string and sum do not depend on that order.
        foreach (DictionaryEntry entry in _levelCollectionSaves)
        {
            LevelSave[] levels = entry.Value as LevelSave[];

            // Every entry is non-null, because enlargeLevelSaveArrayIfNeeded fills all gaps.
            int levelCount = levels.Length;
            string floorSaveString = string.Empty;

            int levelScore = 0;
            for (int i = 0; i < levelCount; ++i)
            {
                levelScore = levels[i]._highScore;
                totalScore += levelScore;
                floorScore += levelScore;
                // Appends two characters per level in index order; for example, three levels make
                // a six-character string.
                floorSaveString += getLevelDataToSave(levels[i]);
            }

            // Through the using alias this is the PreviewLabs PlayerPrefs. The floor key itself is
            // the storage key, which loadFromDisk reads back.
            PlayerPrefs.SetString(entry.Key as string, floorSaveString);

            // The lite build skips the floor leaderboards; the total is still reported after the
            // loop.
            if (!Version.lite)
            {
                if (Leaderboard_ID_Floors != null)
                {
                    // Maps the floor key to its leaderboard by position. Keys missing from
                    // Leaderboard_Floor_Keys give -1 and are skipped.
                    floorIndex = Array.IndexOf(Leaderboard_Floor_Keys, entry.Key as string);
                    if (floorIndex >= 0 && floorIndex < Leaderboard_ID_Floors.Length)
                    {
                        string floorLeaderboardID = Leaderboard_ID_Floors[floorIndex];
                        UpdateLeaderboard_Floor(floorLeaderboardID, floorScore);
                        DEBUG_SOCIAL_EDITOR(string.Format("Total score for floor {0} ({1}) is {2}", floorIndex, floorLeaderboardID, floorScore));
                    }
                }
            }
            // Reset here so the next floor starts from zero, even when this floor's leaderboard
            // update was skipped.
            floorScore = 0;
        }

        // Called once, after every floor's SetString above.
        PlayerPrefs.Flush();
        DEBUG_SOCIAL("SaveSystem::saveToDisk() will call UpdateLeaderboard_Total( " + totalScore + " )");
        // The grand total, with all floors' high scores summed, is reported last.
        UpdateLeaderboard_Total(totalScore);
    }


    private static string getLevelDataToSave(LevelSave level)
    {
        // The grade digit is the grade, plus 1 when cleared, plus 10 when the special condition is
        // met. For example, grade 2, cleared, with the special condition gives 13, stored as
        // character code 46.
        int gradeByte = level._grade;

        if (level._isCleared)
        {
            gradeByte++;
        }

        if (level._specialCondition)
        {
            gradeByte += 10;
        }

        int highScoreByte = level._highScore;
        // Integer division drops the last two digits: 4567 is stored as 45 and reads back as 4500.
        highScoreByte /= 100;
        highScoreByte += ASCII_OFFSET;
        gradeByte += ASCII_OFFSET;

        // Each part is cast to a single 16-bit char, so a score in hundreds plus the offset has to
        // fit in that range.
        return ((char)gradeByte).ToString() + ((char)highScoreByte).ToString();
    }

    /// <summary>
    /// Called when level collection loaded from disk.
    /// </summary>
    /// <param name="levelCollectionKey"></param>
    public static void loadFromDisk(string levelCollectionKey)
    {
        // An unsaved floor gives an empty string, which means zero levels and nothing loaded.
        string collectionSaveString = PlayerPrefs.GetString(levelCollectionKey, string.Empty);

        // Integer division ignores a trailing odd character.
        int levelCount = collectionSaveString.Length / SAVE_CHARS_PER_LEVEL;

        if (levelCount > 0)
        {
            for (int i = 0; i < levelCount; ++i)
            {
                // The first character of each pair holds the grade digit and flags, and the second
                // holds the score in hundreds.
                int gradeByte = collectionSaveString[i * SAVE_CHARS_PER_LEVEL];
                int highScoreByte = collectionSaveString[(i * SAVE_CHARS_PER_LEVEL) + (SAVE_CHARS_PER_LEVEL - 1)];

                gradeByte -= ASCII_OFFSET;
                highScoreByte -= ASCII_OFFSET;

                // Reverses getLevelDataToSave. For example, 13 gives special true, cleared true
                // (13 % 10 is 3, which is above 0) and grade 3 - 1 = 2.
                bool specialCondition = gradeByte >= 10;
                bool isCleared = gradeByte % 10 > 0;
                int grade = 0;
                // A level that was never cleared loads with grade 0.
                if (isCleared)
                {
                    grade = gradeByte % 10 - 1;
                }

                int highScore = highScoreByte * 100;

                // Merged rather than assigned, so in-memory values that are already higher stay,
                // and the achievement checks in internalSaveLevel run for each level.
                internalSaveLevel(levelCollectionKey, i, highScore, grade, specialCondition, isCleared);
            }
        }
    }

    /// <summary>
    /// Reading grows the table first, so an unknown floor or index returns false instead of
    /// failing. The blank entries it adds are written on the next saveToDisk.
    /// </summary>
    public static bool getLevelIsCleared(string levelCollectionKey, int levelIndex)
    {
        enlargeLevelSaveArrayIfNeeded(levelCollectionKey, levelIndex);
        return (_levelCollectionSaves[levelCollectionKey] as LevelSave[])[levelIndex]._isCleared;
    }

    /// <summary>
    /// Returns the selected level grade.
    /// </summary>
    /// <param name="levelCollectionKey"></param>
    /// <param name="levelIndex"></param>
    /// <returns></returns>
    public static int getGrade(string levelCollectionKey, int levelIndex)
    {
        // Same on-demand growth as getLevelIsCleared, so an unplayed level reads grade 0.
        enlargeLevelSaveArrayIfNeeded(levelCollectionKey, levelIndex);
        return (_levelCollectionSaves[levelCollectionKey] as LevelSave[])[levelIndex]._grade;
    }

    public static int getHighScore(string levelCollectionKey, int levelIndex)
    {
        // Same on-demand growth; an unplayed level reads 0, and loaded scores are multiples of
        // 100.
        enlargeLevelSaveArrayIfNeeded(levelCollectionKey, levelIndex);
        return (_levelCollectionSaves[levelCollectionKey] as LevelSave[])[levelIndex]._highScore;
    }

    public static bool getSpecialCondMet(string levelCollectionKey, int levelIndex)
    {
        // Same on-demand growth; an unplayed level reads false.
        enlargeLevelSaveArrayIfNeeded(levelCollectionKey, levelIndex);
        return (_levelCollectionSaves[levelCollectionKey] as LevelSave[])[levelIndex]._specialCondition;
    }


    /// <summary>
    /// Both logging helpers have empty bodies, so messages are dropped, but the string formatting
    /// at each call site still runs.
    /// </summary>
    static void DEBUG_SOCIAL(string msg)
    {
    }
    static void DEBUG_SOCIAL_EDITOR(string msg)
    {
    }
}
