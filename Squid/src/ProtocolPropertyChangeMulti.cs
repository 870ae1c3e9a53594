using System.Collections;
using System.Collections.Generic;

namespace Squid
{
    /// <summary>
    /// One property changed on several objects: undo writes each object's old value back by
    /// reflection, redo its new value.
    /// </summary>
    public class ProtocolPropertyChangeMulti : ProtocolItem
    {
        private readonly List<object> Targets = new List<object>();
        private readonly string Property;
        private readonly List<object> OldValues;
        private List<object> NewValues;

        /// <summary>
        /// Takes the targets' current values as the old ones; call UpdateValue after the change.
        /// </summary>
        public ProtocolPropertyChangeMulti(IList targets, string property)
        {
            foreach (object target in targets)
            {
                Targets.Add(target);
            }
            Property = property;
            OldValues = CurrentValues();
            NewValues = OldValues;
        }

        /// <summary>
        /// Takes the given old values (one per target, in order) and the current values as the new.
        /// </summary>
        public ProtocolPropertyChangeMulti(IList targets, string property, List<object> oldValues)
            : this(targets, property)
        {
            OldValues = new List<object>(oldValues);
        }

        /// <summary>
        /// Takes the targets' current values as the new ones.
        /// </summary>
        public void UpdateValue()
        {
            NewValues = CurrentValues();
        }

        public override void Undo()
        {
            SetValues(OldValues);
        }

        public override void Redo()
        {
            SetValues(NewValues);
        }

        private List<object> CurrentValues()
        {
            List<object> values = new List<object>();
            foreach (object target in Targets)
            {
                values.Add(target.GetType().GetProperty(Property).GetValue(target, null));
            }
            return values;
        }

        private void SetValues(List<object> values)
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                Targets[i].GetType().GetProperty(Property).SetValue(Targets[i], values[i], null);
            }
        }
    }
}
