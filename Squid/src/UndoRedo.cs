using System;
using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// A layout's undo history: the items done so far, each with a name, and a Pointer to the end
    /// of what is currently done (0: nothing done, Length: everything).
    /// </summary>
    public class UndoRedo
    {
        private readonly List<ProtocolItem> Items = new List<ProtocolItem>();
        private readonly List<string> Names = new List<string>();

        /// <summary>
        /// Raised on every change: Add, Undo and Redo.
        /// </summary>
        public event EventHandler OnChanged;

        /// <summary>
        /// The number of items done; Undo undoes item Pointer - 1.
        /// </summary>
        public int Pointer { get; private set; }

        public int Length
        {
            get { return Items.Count; }
        }

        public bool CanUndo
        {
            get { return Pointer > 0; }
        }

        public bool CanRedo
        {
            get { return Pointer < Items.Count; }
        }

        /// <summary>
        /// Appends an item already done, dropping what could still be redone.
        /// </summary>
        public void Add(ProtocolItem item, string name)
        {
            Items.RemoveRange(Pointer, Items.Count - Pointer);
            Names.RemoveRange(Pointer, Names.Count - Pointer);
            Items.Add(item);
            Names.Add(name);
            Pointer = Items.Count;
            Changed();
        }

        /// <summary>
        /// Drops every item, leaving only the start.
        /// </summary>
        public void Clear()
        {
            Items.Clear();
            Names.Clear();
            Pointer = 0;
            Changed();
        }

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }
            Pointer--;
            Items[Pointer].Undo();
            Changed();
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            Items[Pointer].Redo();
            Pointer++;
            Changed();
        }

        /// <summary>
        /// The name of the state after i items: 0 is "Start", i the i-th item's name.
        /// </summary>
        public string GetName(int i)
        {
            return i == 0 ? "Start" : Names[i - 1];
        }

        private void Changed()
        {
            if (OnChanged != null)
            {
                OnChanged(this, EventArgs.Empty);
            }
        }
    }
}
