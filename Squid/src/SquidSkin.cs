using System;
using Squid.Xml;
using UnityEngine;

namespace Squid
{
    /// <summary>
    /// A skin asset: the Skin, stored as XML in Xml.
    /// </summary>
    public class SquidSkin : ScriptableObject
    {
        /// <summary>
        /// The saved Skin; what the asset stores.
        /// </summary>
        public string Xml;

        /// <summary>
        /// The skin being edited; filled by Deserialize or SetSkin.
        /// </summary>
        [NonSerialized]
        public Skin Skin;

        /// <summary>
        /// Writes the Skin into Xml. A skin never loaded (Skin null, as when a layout using it is
        /// saved) leaves the stored Xml as it is.
        /// </summary>
        public void Serialize()
        {
            if (Skin != null)
            {
                Xml = new XmlSerializer().Serialize(Skin);
            }
        }

        /// <summary>
        /// Reads the Skin from Xml; a new empty Skin where nothing was saved.
        /// </summary>
        public void Deserialize()
        {
            Skin = GetInstance();
        }

        public void SetSkin(Skin skin)
        {
            Skin = skin;
        }

        /// <summary>
        /// A fresh Skin read from the stored Xml; a new empty Skin where nothing was saved.
        /// </summary>
        public Skin GetInstance()
        {
            return string.IsNullOrEmpty(Xml) ? new Skin() : new XmlSerializer().Deserialize<Skin>(Xml);
        }
    }
}
