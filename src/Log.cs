/*
 * Static log shared across the app; every line is added to one collection that bound views update
 * from.
 */
using System.Collections.ObjectModel;

namespace PartGroupsEditor
{
    public class Log
    {
        public static ObservableCollection<string> _lines = new ObservableCollection<string>();
        public static ObservableCollection<string> Lines { get { return _lines; } }

        public static void WriteLine(string text)
        {
            _lines.Add(text);
        }

        public static void WriteLine(string text, object arg0)
        {
            // The text is a string.Format pattern, e.g. ("Loading part '{0}'", path).
            WriteLine(string.Format(text, arg0));
        }

        public static void WriteLine(string text, object arg0, object arg1)
        {
            WriteLine(string.Format(text, arg0, arg1));
        }
    }
}
