using UnityEngine;
using System.Collections;

internal class Leaderboard
{
    public string gameCenterId;
    public string openFeintId;
}

public class Leaderboards : MonoBehaviour
{
    public enum LeaderboardsId
    {
        TotalScore
    }

    private static Hashtable _leaderboards;

    /// <summary>
    /// Registers the record. Use the ids on the Openfeint and Gamecenter website (throug itunes connect) -
    /// this way, you can change the ids without exe-deployment!
    /// </summary>
    /// <param name='leaderboard'>
    /// Local id of the leaderboard- thus, it should now change if you move your game to a new developer etc.
    /// </param>
    /// <param name='record'>
    /// The new score. Make sure to convert to int and make sure it beats the old record.
    /// </param>
    public static void RegisterRecord(LeaderboardsId leaderboard, int record)
    {

        CheckInstantiation();
        
        RegisterToGamecenter(Get(leaderboard).gameCenterId, record);
        
        RegisterToOpenfeint(Get(leaderboard).openFeintId, record);
    }

    private static void RegisterToGamecenter(string leaderboardsId, int record)
    {
        Social.ReportScore(record, leaderboardsId, null);
    }

    private static void RegisterToOpenfeint(string leaderboardsId, int record)
    {
        PiecesSocial.Instance.ReportScore(record, leaderboardsId, null);
    }

    private static void CheckInstantiation()
    {
        if (_leaderboards == null)
        {
            _leaderboards = new Hashtable();
            
			Setup();
        }
    }

    private static void Add(LeaderboardsId id, string gameCenterId = "", string openFeintId = "")
    {
        Leaderboard leaderboard = new Leaderboard
        {
            gameCenterId = gameCenterId,
            openFeintId = openFeintId
        };
        
        _leaderboards.Add(id, leaderboard);
    }

    private static Leaderboard Get(LeaderboardsId id)
    {
        return _leaderboards[id] as Leaderboard;
    }

	private static void Setup()
	{
		Add(LeaderboardsId.TotalScore, "grp.totalscore_g", "grp.totalscore_g");
	}
}
