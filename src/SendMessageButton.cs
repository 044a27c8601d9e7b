using UnityEngine;
//A ClickableButton that sends the reciever message
public class SendMessageButton : ClickableButton {

    public string _message;

    public override void Clicked()
    {
        base.Clicked();

        //Send message to rest of hierarchy
        gameObject.SendMessageUpwards(_message);
    }
}
