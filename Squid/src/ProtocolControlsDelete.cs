using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// Controls detached from their parents: undo puts each back under the parent it had when the
    /// item was built, at the index it had among its siblings, redo detaches them again. Element
    /// controls are never detached, so both leave them alone.
    /// </summary>
    public class ProtocolControlsDelete : ProtocolItem
    {
        private readonly List<Control> Controls;
        private readonly List<Control> Parents = new List<Control>();
        private readonly List<int> Indices = new List<int>();

        /// <summary>
        /// Build it before the controls are detached. Each control's own Parent is kept, so a
        /// selection spread over several containers comes back right; <paramref name="parent"/>
        /// (the first control's parent, as the editor passes it) only stands in for a control
        /// that has none. The controls are kept lowest index first, so that undo puts back each
        /// one at its index after the ones before it.
        /// </summary>
        public ProtocolControlsDelete(List<Control> controls, Control parent)
        {
            Controls = new List<Control>(controls);
            Controls.Sort((a, b) => IndexInParent(a).CompareTo(IndexInParent(b)));
            foreach (Control control in Controls)
            {
                Parents.Add(control.Parent ?? parent);
                Indices.Add(IndexInParent(control));
            }
        }

        public override void Undo()
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                if (!Controls[i].IsElement)
                {
                    IControlContainer container = Parents[i] as IControlContainer;
                    if (container != null && Indices[i] >= 0)
                    {
                        container.Controls.Insert(Indices[i], Controls[i]);
                    }
                    else
                    {
                        Controls[i].Parent = Parents[i];
                    }
                }
            }
        }

        public override void Redo()
        {
            foreach (Control control in Controls)
            {
                if (!control.IsElement)
                {
                    control.Parent = null;
                }
            }
        }

        /// <summary>
        /// The control's index in its parent's Controls; -1 outside any.
        /// </summary>
        private static int IndexInParent(Control control)
        {
            IControlContainer container = control.Parent as IControlContainer;
            return container == null ? -1 : container.Controls.IndexOf(control);
        }
    }
}
