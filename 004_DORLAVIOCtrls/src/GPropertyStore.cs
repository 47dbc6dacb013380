using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Sparse storage for control properties that are rarely set. Each property gets a key from
    /// CreateKey once, in a static field; a control keeps only the values that were set. Integers
    /// live in their own table; objects, colors, paddings, points and sizes share the object table,
    /// so ContainsObject and RemoveObject also cover the typed values.
    /// </summary>
    public class GPropertyStore
    {
        private static int nextKey;

        private Dictionary<int, int> integers;
        private Dictionary<int, object> objects;

        public static int CreateKey()
        {
            return System.Threading.Interlocked.Increment(ref nextKey);
        }

        public void Clear()
        {
            integers = null;
            objects = null;
        }

        public bool ContainsInteger(int key)
        {
            return integers != null && integers.ContainsKey(key);
        }

        public int GetInteger(int key)
        {
            return GetInteger(key, 0);
        }

        public int GetInteger(int key, int defaultValue)
        {
            bool found;
            int value = GetInteger(key, out found);
            return found ? value : defaultValue;
        }

        public int GetInteger(int key, out bool found)
        {
            int value = 0;
            found = integers != null && integers.TryGetValue(key, out value);
            return value;
        }

        public void SetInteger(int key, int value)
        {
            if (integers == null)
            {
                integers = new Dictionary<int, int>();
            }
            integers[key] = value;
        }

        public void RemoveInteger(int key)
        {
            if (integers != null)
            {
                integers.Remove(key);
            }
        }

        public bool ContainsObject(int key)
        {
            return objects != null && objects.ContainsKey(key);
        }

        public object GetObject(int key)
        {
            bool found;
            return GetObject(key, out found);
        }

        /// <summary>
        /// The default is given back when nothing, or null, is stored under the key.
        /// </summary>
        public object GetObject(int key, object defaultValue)
        {
            object value = GetObject(key);
            return value ?? defaultValue;
        }

        /// <summary>
        /// found is true when the key was set, even to null.
        /// </summary>
        public object GetObject(int key, out bool found)
        {
            object value = null;
            found = objects != null && objects.TryGetValue(key, out value);
            return value;
        }

        public void SetObject(int key, object value)
        {
            if (objects == null)
            {
                objects = new Dictionary<int, object>();
            }
            objects[key] = value;
        }

        public void RemoveObject(int key)
        {
            if (objects != null)
            {
                objects.Remove(key);
            }
        }

        public Color GetColor(int key)
        {
            return GetColor(key, Color.Empty);
        }

        public Color GetColor(int key, Color defaultValue)
        {
            return (Color)GetObject(key, defaultValue);
        }

        public void SetColor(int key, Color value)
        {
            SetObject(key, value);
        }

        public Padding GetPadding(int key)
        {
            return GetPadding(key, Padding.Empty);
        }

        public Padding GetPadding(int key, Padding defaultValue)
        {
            return (Padding)GetObject(key, defaultValue);
        }

        public void SetPadding(int key, Padding value)
        {
            SetObject(key, value);
        }

        public Point GetPoint(int key, Point defaultValue)
        {
            return (Point)GetObject(key, defaultValue);
        }

        public void SetPoint(int key, Point value)
        {
            SetObject(key, value);
        }

        public Size GetSize(int key, Size defaultValue)
        {
            return (Size)GetObject(key, defaultValue);
        }

        public void SetSize(int key, Size value)
        {
            SetObject(key, value);
        }
    }
}
