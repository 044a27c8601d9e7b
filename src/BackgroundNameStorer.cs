/*
 * Extends the attribute sprite name holder with one more stored string behind overridable get and
 * set methods.
 */
using UnityEngine;

public class BackgroundNameStorer : AttributeSpriteNameStorer
{
    public string _backgroundName;

    public virtual string getBackgroundName()
    {
        return _backgroundName;
    }

    public virtual void setAttribute_BACKGROUND_NAME(string name)
    {
        _backgroundName = name;
    }
}
