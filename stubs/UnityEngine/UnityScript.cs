// Part of the stand-in for the old game engine: the UnityScript runtime that the translated game
// scripts call (its Array, UnityRuntimeServices, UnityBuiltins and Extensions), written from what
// the scripts call, not from the engine. Late binding goes through the real Boo runtime
// (Boo.Lang.Runtime.RuntimeServices), which also finds non-public members as the scripts need.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Boo.Lang.Runtime;

namespace UnityEngine.Internal
{
    // AI.cs imports this namespace and uses nothing from it.
    internal static class NamespaceMarker { }
}

namespace UnityScript.Lang
{
    // The UnityScript Array: a growable list of any objects.
    public class Array : IList
    {
        readonly List<object> items = new List<object>();

        public Array() { }

        // Copies the elements of a built-in array; the scripts' (Array)someFloatArray and Boo's
        // RuntimeServices.Coerce(object[], typeof(Array)) both come here.
        public static implicit operator Array(System.Array a)
        {
            if (a == null) return null;
            var r = new Array();
            foreach (object o in a) r.items.Add(o);
            return r;
        }

        public dynamic this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        // Setting it grows the array with nulls or cuts it.
        public int length
        {
            get => items.Count;
            set
            {
                if (value < items.Count) items.RemoveRange(value, items.Count - value);
                while (items.Count < value) items.Add(null);
            }
        }

        public int Length => items.Count;

        // Adds one entry, even when value is itself an array; returns the new length.
        public int Push(object value)
        {
            items.Add(value);
            return items.Count;
        }

        public void RemoveAt(int index) => items.RemoveAt(index);
        public void Sort() => items.Sort(Comparer.Default.Compare);
        public void Reverse() => items.Reverse();
        public void Clear() => items.Clear();

        public System.Array ToBuiltin(Type type)
        {
            var r = System.Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++) r.SetValue(items[i], i);
            return r;
        }

        public override string ToString() => string.Join(",", items);

        public IEnumerator GetEnumerator() => new ListEnumerator(this);

        // IList / ICollection
        public int Count => items.Count;
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public bool IsSynchronized => false;
        public object SyncRoot => this;
        public int Add(object value) { items.Add(value); return items.Count - 1; }
        public bool Contains(object value) => items.Contains(value);
        public int IndexOf(object value) => items.IndexOf(value);
        public void Insert(int index, object value) => items.Insert(index, value);
        public void Remove(object value) => items.Remove(value);
        public void CopyTo(System.Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }

    // Walks an IList by index, so that the slot last yielded can be written (UnityRuntimeServices.Update)
    // without invalidating the walk.
    internal class ListEnumerator : IEnumerator
    {
        readonly IList list;
        int index = -1;

        public ListEnumerator(IList list) { this.list = list; }

        public object Current => list[index];
        public bool MoveNext() => ++index < list.Count;
        public void Reset() => index = -1;

        public void Update(object value)
        {
            if (index < 0 || index >= list.Count || list.IsReadOnly) return;
            if (list is System.Array a && value != null && !a.GetType().GetElementType().IsInstanceOfType(value)) return;
            list[index] = value;
        }
    }

    public static class UnityRuntimeServices
    {
        public static object GetProperty(object target, string name)
        {
            if (name == "length")
            {
                if (target is System.Array a) return a.Length;
                if (target is string s) return s.Length;
            }
            return RuntimeServices.GetProperty(target, name);
        }

        // A Type target calls the static method of that type (Boo does that).
        public static object Invoke(object target, string name, object[] args, Type scriptBaseType) =>
            RuntimeServices.Invoke(target, name, args);

        public static IEnumerator GetEnumerator(object obj)
        {
            if (obj is IList list) return new ListEnumerator(list);
            if (obj is IEnumerable e) return e.GetEnumerator();
            return RuntimeServices.GetEnumerable(obj).GetEnumerator();
        }

        // Writes newValue into the slot last yielded by an enumerator from GetEnumerator over a list;
        // does nothing for other enumerators.
        public static void Update(IEnumerator e, object newValue)
        {
            if (e is ListEnumerator le) le.Update(newValue);
        }

        public abstract class ValueTypeChange
        {
            public abstract void Propagate();
        }

        // target.member = value
        public class MemberValueTypeChange : ValueTypeChange
        {
            public readonly object target;
            public readonly string member;
            public readonly object value;

            public MemberValueTypeChange(object target, string member, object value)
            {
                this.target = target; this.member = member; this.value = value;
            }

            public override void Propagate() => RuntimeServices.SetProperty(target, member, value);
        }

        public static bool PropagateValueTypeChanges(ValueTypeChange[] changes)
        {
            foreach (var c in changes) c.Propagate();
            return true;
        }
    }

    public static class UnityBuiltins
    {
        // Cut toward zero: 49.7 gives 49, -2.5 gives -2.
        public static int parseInt(float value) => (int)value;
        public static int parseInt(double value) => (int)value;
        public static int parseInt(int value) => value;

        // "123" gives 123, "12.7" gives 12; text that is no number gives 0.
        public static int parseInt(string value)
        {
            if (value == null) return 0;
            value = value.Trim();
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)
                && d > int.MinValue - 1.0 && d < int.MaxValue + 1.0) return (int)d;
            return 0;
        }
    }

    public static class Extensions
    {
        public static int get_length(System.Array a) => a.Length;
    }
}
