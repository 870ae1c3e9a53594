using System.Collections.Generic;

namespace Squid.Editor
{
    /// <summary>
    /// The controls selected in the layout view. It is a list so that it can be handed on
    /// wherever a List of controls is taken (the clipboard, the undo items, the inspector).
    /// </summary>
    public class SelectionManager : List<Control>
    {
        /// <summary>
        /// Adds the control when it is not selected, and removes it when it is.
        /// </summary>
        public void AddOrRemove(Control control)
        {
            if (!Remove(control))
            {
                Add(control);
            }
        }

        /// <summary>
        /// Adds each of the controls that is not selected yet.
        /// </summary>
        public void Select(List<Control> controls)
        {
            foreach (Control control in controls)
            {
                if (!Contains(control))
                {
                    Add(control);
                }
            }
        }
    }
}
