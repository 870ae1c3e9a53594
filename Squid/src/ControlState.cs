namespace Squid
{
    /// <summary>
    /// The state a control is drawn in; a ControlStyle holds one Style for each.
    /// </summary>
    public enum ControlState
    {
        Default,
        Hot,
        Pressed,
        Focused,
        Disabled,
        Checked,
        CheckedHot,
        CheckedPressed,
        CheckedFocused,
        CheckedDisabled,
        Selected,
        SelectedHot,
        SelectedPressed,
        SelectedFocused,
        SelectedDisabled
    }
}
