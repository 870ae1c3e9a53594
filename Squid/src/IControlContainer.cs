namespace Squid
{
    /// <summary>
    /// A control that holds child controls.
    /// </summary>
    public interface IControlContainer
    {
        ControlCollection Controls { get; }
    }
}
