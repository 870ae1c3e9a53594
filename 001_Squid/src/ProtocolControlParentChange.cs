using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// Controls moved from one parent to another: undo sets the old parent, redo the new one.
    /// </summary>
    public class ProtocolControlParentChange : ProtocolItem
    {
        private readonly List<Control> Controls;
        private readonly Control OldParent;
        private readonly Control NewParent;

        public ProtocolControlParentChange(List<Control> controls, Control oldParent, Control newParent)
        {
            Controls = new List<Control>(controls);
            OldParent = oldParent;
            NewParent = newParent;
        }

        public override void Undo()
        {
            foreach (Control control in Controls)
            {
                control.Parent = OldParent;
            }
        }

        public override void Redo()
        {
            foreach (Control control in Controls)
            {
                control.Parent = NewParent;
            }
        }
    }
}
