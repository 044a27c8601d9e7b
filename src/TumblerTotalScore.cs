/*
 * Implements Unity's IScore for a total score, storing value, rank, date and user. The score is
 * reported through PiecesSocial to a leaderboard that defaults to a fixed ID.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class TumblerTotalScore : IScore
{
    private int		_value;
    private string 	_userID;
    private int		_rank;
    private string	_formattedValue;
    private DateTime _date;
    private string _id = "grp.totalscore_g";

    public TumblerTotalScore(int score, int rank = 0, string userID = "")
        : this(score, DateTime.Now, rank, userID)
    {
    }

    public TumblerTotalScore(int score, DateTime date, int rank = 0, string userID = "", string leaderBoardID = "")
    {
        _value = score;
        _rank = rank;
        // An empty user ID falls back to PiecesSocial's local user, so that instance must exist
        // before construction.
        if (string.IsNullOrEmpty(userID))
            userID = PiecesSocial.Instance.localUser.id;
        _userID = userID;
        // The text form is taken once from the value property; setting value later leaves it
        // unchanged.
        _formattedValue = value.ToString();
        _date = date;
        if (!string.IsNullOrEmpty(leaderBoardID))
            _id = leaderBoardID;
    }

    public DateTime date
    {
        get { return _date; }
    }

    public string formattedValue
    {
        get { return _formattedValue; }
    }

    public string leaderboardID
    {
        get { return _id; }
        set { _id = value; }
    }

    public int rank
    {
        get { return _rank; }
    }

    public string userID
    {
        get { return _userID; }
    }

    public long value
    {
        get { return _value; }
        // The long is cast to int, so values beyond the int range do not round-trip.
        set	{ _value = (int)value; }
    }

    public void ReportScore(System.Action<bool> callback)
    {
        PiecesSocial.Instance.ReportScore(value, leaderboardID, callback);
    }
}
