/*
 * Extension methods that add or remove several items of an ObservableCollection through its normal
 * single-item calls.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PartGroupsEditor
{
    public static class PeopleCollectionEx
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T i in items)
            {
                // Added one at a time, so a change notification is raised for each item.
                collection.Add(i);
            }
        }

        public static void RemoveAll<T>(this ObservableCollection<T> collection, System.Func<T, bool> pred)
        {
            // Walking backwards keeps the indices not yet visited valid after RemoveAt, e.g. [a,
            // b, c] removing a and b: index 2 keeps c, then 1 drops b, then 0 drops a.
            for (int i = collection.Count - 1; i >= 0; --i)
            {
                if (pred(collection[i]))
                {
                    collection.RemoveAt(i);
                }
            }
        }
    }
}
