/// <summary>
/// Stores the tilt-control choice, then fades to level selection on press.
/// </summary>
public class ControlMethodSelectorButton : ClickableButton {
	public bool _useTilt;

	public override void ClickedDown() {
		GravityTumbler.SetUseTiltControls(_useTilt);
		Transition.fadeOutToLevel("levelSelect", true);
	}
}
