using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// Controls detached from their parents: undo puts each back under the parent it had when the
    /// item was built, redo detaches them again. Element controls are never detached, so both
    /// leave them alone.
    /// </summary>
    public class ProtocolControlsDelete : ProtocolItem
    {
        private readonly List<Control> Controls;
        private readonly List<Control> Parents = new List<Control>();

        /// <summary>
        /// Build it before the controls are detached. Each control's own Parent is kept, so a
        /// selection spread over several containers comes back right; <paramref name="parent"/>
        /// (the first control's parent, as the editor passes it) only stands in for a control
        /// that has none.
        /// </summary>
        public ProtocolControlsDelete(List<Control> controls, Control parent)
        {
            Controls = new List<Control>(controls);
            foreach (Control control in Controls)
            {
                Parents.Add(control.Parent ?? parent);
            }
        }

        public override void Undo()
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                if (!Controls[i].IsElement)
                {
                    Controls[i].Parent = Parents[i];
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
    }
}
