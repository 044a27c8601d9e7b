/*
 * When selected, sends the configured message name up the parent hierarchy.
 */
using UnityEngine;

public class SendMessageItem : ClickableItem
{
    public string _message;
    
    protected override void select()
    {
        gameObject.SendMessageUpwards( _message );
    }
}
