using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// The control styles by name.
    /// </summary>
    public class Skin
    {
        public Skin()
        {
            Styles = new Dictionary<string, ControlStyle>();
        }

        public Dictionary<string, ControlStyle> Styles { get; set; }
    }
}
