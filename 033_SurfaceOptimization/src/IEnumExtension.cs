using System.Collections.Generic;

namespace SurfaceOptimization
{
    /// <summary>
    /// Index list helpers used on the mesh adjacency lists.
    /// </summary>
    public static class IEnumExtension
    {
        public static List<int> Except(this IEnumerable<int> list, int value)
        {
            List<int> ret = new List<int>(list);
            ret.RemoveAll(i => i == value);
            return ret;
        }

        /// <summary>Entries of list also in other, in the order of list.</summary>
        public static List<int> Intersect(this IEnumerable<int> list, IEnumerable<int> other)
        {
            List<int> o = new List<int>(other);
            List<int> ret = new List<int>();
            foreach (int i in list)
                if (o.Contains(i)) ret.Add(i);
            return ret;
        }

        public static void AddUniqueRange(this List<int> list, IEnumerable<int> values)
        {
            foreach (int i in values) list.AddIfUnique(i);
        }

        public static void AddIfUnique(this List<int> list, int value)
        {
            if (!list.Contains(value)) list.Add(value);
        }

        /// <summary>Sets list[index], first growing the list with default values when it is too short.</summary>
        public static void SetValue<T>(this List<T> list, int index, T value)
        {
            while (list.Count <= index) list.Add(default(T));
            list[index] = value;
        }
    }
}
