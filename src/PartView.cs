/*
 * List view whose selected Part items can be dragged out as a list under the "PartPayloadFormat"
 * data format. A left-button press inside the item area arms a drag, and mouse movement past the
 * system drag distance starts it with all selected items. Releasing the button, or a finished
 * drag, disarms it. Its item containers are PartViewItem, which leave an existing selection alone
 * on a plain click, so a multi-selection survives until the drag begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PartGroupsEditor
{
    class PartView : ListView
    {
        /// <summary>
        /// Press position relative to the window, compared with later mouse positions to measure
        /// drag distance.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Armed on a press inside the item area and cleared on button release or once a drag
        /// completes.
        /// </summary>
        private bool startDrag;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PartViewItem();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);

            // The built-in scroll viewer is found so that presses on its scroll bars do not arm a
            // drag.
            ScrollViewer mainScrollViewer = this.FindVisualChild<ScrollViewer>(this);
            var vsbVis = mainScrollViewer.ComputedVerticalScrollBarVisibility;
            var hsbVis = mainScrollViewer.ComputedHorizontalScrollBarVisibility;
            var bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(this);
            // Trims the scroll bar strip off the right edge, and below it off the bottom edge,
            // e.g. a 200-wide view with a 17-wide vertical bar gives a drag area 183 wide.
            if (vsbVis == Visibility.Visible)
                bounds.Width -= SystemParameters.VerticalScrollBarWidth;
            if (hsbVis == Visibility.Visible)
                bounds.Height -= SystemParameters.HorizontalScrollBarHeight;
            startDrag = bounds.Contains(e.GetPosition(this));

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            startDrag = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var mousePos = e.GetPosition(null);
            var diff = startPoint - mousePos;
            if (startDrag && e.LeftButton == MouseButtonState.Pressed)
            {
                // Either axis exceeding its system minimum is enough to begin the drag.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var data = new List<Part>();
                    // The cast requires every selected item to be a Part.
                    foreach (Part p in SelectedItems)
                    {
                        data.Add(p);
                    }

                    if (data.Count > 0)
                    {
                        // A drop target must ask for this same format string to receive the
                        // List<Part>.
                        var dragData = new DataObject("PartPayloadFormat", data);
                        DragDrop.DoDragDrop(this, dragData, DragDropEffects.Move);
                        // DoDragDrop returns only once the drop ends, so resetting here stops
                        // further moves from starting a second drag.
                        startDrag = false;
                    }
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of the requested
        /// type, or null.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject {
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                        return child as childItem;
                    else
                    {
                        var childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
                return null;
        }
    }
}
