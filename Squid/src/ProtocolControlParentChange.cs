using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// Controls moved from one parent to another: undo sets the old parent, each control back at
    /// the index it had among its siblings, redo the new one.
    /// </summary>
    public class ProtocolControlParentChange : ProtocolItem
    {
        private readonly List<Control> Controls;
        private readonly Control OldParent;
        private readonly Control NewParent;

        /// <summary>
        /// The controls that were in the old parent's Controls, by their index there.
        /// </summary>
        private readonly SortedList<int, Control> OldIndices = new SortedList<int, Control>();

        /// <summary>
        /// Build it before the controls are moved.
        /// </summary>
        public ProtocolControlParentChange(List<Control> controls, Control oldParent, Control newParent)
        {
            Controls = new List<Control>(controls);
            OldParent = oldParent;
            NewParent = newParent;
            IControlContainer container = oldParent as IControlContainer;
            foreach (Control control in Controls)
            {
                int index = container == null ? -1 : container.Controls.IndexOf(control);
                if (index >= 0)
                {
                    OldIndices.Add(index, control);
                }
            }
        }

        public override void Undo()
        {
            foreach (Control control in Controls)
            {
                control.Parent = OldParent;
            }

            // Lowest index first, so that each one's siblings before it are in place.
            foreach (KeyValuePair<int, Control> old in OldIndices)
            {
                ((IControlContainer)OldParent).Controls.Insert(old.Key, old.Value);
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
