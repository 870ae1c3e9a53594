using System;
using Squid.Xml;
using UnityEngine;

namespace Squid
{
    /// <summary>
    /// A layout asset: the Desktop, stored as XML in Xml, and the skin asset it is drawn with.
    /// </summary>
    public class SquidLayout : ScriptableObject
    {
        /// <summary>
        /// The saved Desktop; what the asset stores.
        /// </summary>
        public string Xml;

        public SquidSkin Skin;

        [NonSerialized]
        public Desktop Desktop;

        /// <summary>
        /// The editing history; not saved.
        /// </summary>
        [NonSerialized]
        public UndoRedo UndoRedo = new UndoRedo();

        /// <summary>
        /// Writes the Desktop into Xml.
        /// </summary>
        public void Serialize()
        {
            Xml = new XmlSerializer().Serialize(Desktop);
        }

        /// <summary>
        /// Reads a fresh Desktop from Xml; a new empty Desktop where nothing was saved. The history
        /// of the old Desktop's controls is dropped.
        /// </summary>
        public void Deserialize()
        {
            Desktop = string.IsNullOrEmpty(Xml) ? new Desktop() : new XmlSerializer().Deserialize<Desktop>(Xml);
            UndoRedo.Clear();
        }
    }
}
