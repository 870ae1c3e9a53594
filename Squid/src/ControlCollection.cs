using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Squid
{
    /// <summary>
    /// A container's children, in drawing order (the last is on top). Adding a control takes it
    /// out of its old parent and makes the owner its Parent; removing it clears its Parent.
    /// </summary>
    public class ControlCollection : Collection<Control>
    {
        private readonly Control owner;

        public ControlCollection(Control owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Walks a copy, so that controls can be added, moved or removed during the walk: the
        /// outline selects inside its walk, which brings the transform tool to the front.
        /// </summary>
        public new List<Control>.Enumerator GetEnumerator()
        {
            return new List<Control>(this).GetEnumerator();
        }

        protected override void InsertItem(int index, Control item)
        {
            if (item.Parent != null)
            {
                item.Parent = null;
            }

            base.InsertItem(Math.Min(index, Count), item);
            item.parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].parent = null;
            base.RemoveItem(index);
        }
    }
}
