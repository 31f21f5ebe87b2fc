/*
 * Window listing the shared log lines, with a command that copies them all to the clipboard.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PartGroupsEditor
{
    public partial class LogWindow : Window
    {
        public ObservableCollection<string> LogLines { get { return Log.Lines; } }

        public LogWindow()
        {
            // The data context is the window itself, so XAML bindings resolve LogLines here.
            DataContext = this;
            InitializeComponent();
        }

        private void OnCopy(object sender, RoutedEventArgs e)
        {
            // Joins the lines with "\n", e.g. ["a", "b"] becomes "a\nb".
            Clipboard.SetText(LogLines.Aggregate((i, j) => i + "\n" + j));
        }
    }
}
