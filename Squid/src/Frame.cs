namespace Squid
{
    /// <summary>
    /// A plain container control.
    /// </summary>
    [Toolbox]
    public class Frame : Control, IControlContainer
    {
        private ControlCollection controls;

        /// <summary>
        /// Created on first use, so a subclass's Initialize can already add children.
        /// </summary>
        public ControlCollection Controls
        {
            get { return controls ?? (controls = new ControlCollection(this)); }
        }
    }
}
