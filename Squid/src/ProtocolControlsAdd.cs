using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// Controls added under a parent: a parent change from none, so undo detaches them and redo
    /// puts them back under the parent.
    /// </summary>
    public class ProtocolControlsAdd : ProtocolControlParentChange
    {
        public ProtocolControlsAdd(List<Control> controls, Control parent)
            : base(controls, null, parent)
        {
        }
    }
}
