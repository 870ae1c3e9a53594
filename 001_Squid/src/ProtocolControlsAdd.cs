using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// Controls added under a parent: undo detaches them, redo puts them back under the parent.
    /// </summary>
    public class ProtocolControlsAdd : ProtocolItem
    {
        private readonly List<Control> Controls;
        private readonly Control Parent;

        public ProtocolControlsAdd(List<Control> controls, Control parent)
        {
            Controls = new List<Control>(controls);
            Parent = parent;
        }

        public override void Undo()
        {
            foreach (Control control in Controls)
            {
                control.Parent = null;
            }
        }

        public override void Redo()
        {
            foreach (Control control in Controls)
            {
                control.Parent = Parent;
            }
        }
    }
}
