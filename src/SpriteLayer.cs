/// <summary>
/// Defines the sprite layers.
/// </summary>
public enum SpriteLayer
{
        MAIN,
        BACKGROUND,
        GUI,
        MENU,
        SHOP_VANILLA,
        SHOP_DLC1,
        INVALID = 999
}
