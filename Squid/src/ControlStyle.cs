using System;
using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// A named look in a skin: one Style for each ControlState.
    /// </summary>
    public class ControlStyle
    {
        /// <summary>
        /// Holds a new Style for every state.
        /// </summary>
        public ControlStyle()
        {
            Styles = new Dictionary<ControlState, Style>();
            foreach (ControlState state in Enum.GetValues(typeof(ControlState)))
            {
                Styles.Add(state, new Style());
            }
        }

        /// <summary>
        /// A deep copy of every state of the style.
        /// </summary>
        public ControlStyle(ControlStyle style)
            : this()
        {
            Paste(style);
        }

        public Dictionary<ControlState, Style> Styles { get; set; }

        [Hidden]
        public object Tag { get; set; }

        /// <summary>
        /// Copies each state's values over this one's.
        /// </summary>
        public void Paste(ControlStyle style)
        {
            foreach (KeyValuePair<ControlState, Style> pair in style.Styles)
            {
                Styles[pair.Key].Paste(pair.Value);
            }
        }

        /// <summary>
        /// Copies one style's values into every state.
        /// </summary>
        public void Paste(Style style)
        {
            foreach (Style own in Styles.Values)
            {
                own.Paste(style);
            }
        }
    }
}
