/*
 * When selected, clears the level, reinitializes the level updater, then shows the level select
 * menu.
 */
using UnityEngine;

public class ToggleLevelSelectButton : ClickableItem
{
    public LevelSelectMenu _levelSelectMenu;
    public LevelUpdater _levelUpdater;
    
    protected override void select()
    {
        LevelLoader.clearLevel();
        _levelUpdater.init();
        _levelSelectMenu.setShowing( true );
    }
}
