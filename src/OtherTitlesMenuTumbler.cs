/*
 * Uses _liteFilter in place of the inspector list of excluded title IDs whenever Version.lite is
 * set.
 */
using UnityEngine;

public class OtherTitlesMenuTumbler : OtherTitlesMenu 
{
    public string[] _liteFilter;

    public override string[] filteredTitles
    {
        get
        {
            if(Version.lite)
            {
                return _liteFilter;
            }
            else
            {
                return base.filteredTitles;
            }
        }
    }
}
