/*
 * Name-entry dialog that enables OK only while the trimmed text is non-empty and not already among
 * the names given as context.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PartGroupsEditor
{
    public partial class InputDialog : Window
    {
        List<string> context;

        public InputDialog(Window owner, string current, List<string> context)
        {
            this.context = context;
            Owner = owner;
            InitializeComponent();
            nameBox.Text = current;
            // The text is selected so that typing replaces the current name at once.
            nameBox.Focus();
            nameBox.SelectAll();
            // Runs once up front, so passing a name that is already in context opens the dialog
            // with OK disabled.
            UpdateNameEnabled();
        }

        private void OnNameTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateNameEnabled();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void UpdateNameEnabled()
        {
            // List.Contains compares exactly, so "Engines" and "engines" count as different names.
            okButton.IsEnabled = nameBox.Text.Trim() != "" && !context.Contains(nameBox.Text.Trim());
        }
    }
}
