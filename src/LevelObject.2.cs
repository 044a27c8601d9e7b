/// <summary>
/// Used to identify object attributes when parsing an xml stream.
/// </summary>
public enum LevelObjectAttribute
{
        X,
        Y,
        SCALE_X,
        SCALE_Y,
        MASS,
        SPRITE_NAME,
        ROTATION_Z,
        ATTRIBUTE_SPRITE_NAME,
        BACKGROUND_NAME,
        OTHER
}


/// <summary>
/// Used to identify the type of an object. It is helpful for checking to see
/// if an object has valid attributes and for parsing xml streams.
/// </summary>
public enum LevelObjectType
{
        BLOCK,
        SOLID,
        TREASURE,
        PLAYER,
        DAMSEL,
        BREAKABLE,
        HINGE,
        FIRE,
        KEY,
        CAGE,
        LEVEL_COLLISION_GRAPHICS,
        WALLPAPER,
        LASER,
        PANEL_SWITCH,
        MOTOR,
        BUBBLE,
        BACKGROUND_OBJECT
}
