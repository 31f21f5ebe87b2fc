using System.Windows.Controls;
using System.Windows.Input;

namespace PartGroupsEditor
{
    public class PartViewItem : ListViewItem
    {
        /// <summary>
        /// Base handling runs only for unselected items or with Shift or Ctrl held, so a plain
        /// click on a selected item keeps the selection.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Don't deselect if we have a drag event.
            if (!IsSelected ||
                Keyboard.IsKeyDown(Key.LeftShift) ||
                Keyboard.IsKeyDown(Key.LeftCtrl)  ||
                Keyboard.IsKeyDown(Key.RightShift) ||
                Keyboard.IsKeyDown(Key.RightCtrl))
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Don't show the mouse hover cursor.
        }
    }
}
