/*
 * Adds to the sprite name holder a second stored string, read and written through overridable
 * accessors.
 */
using UnityEngine;

public class AttributeSpriteNameStorer : SpriteNameStorer
{
    public string _attributeSpriteName;

    public virtual string getAttributeSpriteName()
    {
        return _attributeSpriteName;
    }

    public virtual void setAttribute_ATTRIBUTE_SPRITE_NAME(string name)
    {
        _attributeSpriteName = name;
    }
}
