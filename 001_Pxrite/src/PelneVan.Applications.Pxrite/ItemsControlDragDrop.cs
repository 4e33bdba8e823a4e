/*
 * Turns a left-button press and drag over an item of an ItemsControl into a WPF drag-and-drop
 * carrying that item's data. DragItem wires three mouse handlers that share two captured locals.
 * The press records the item under the pointer and where it was pressed, the move starts the drag
 * once the pointer has travelled the system drag distance, and the release clears the pending
 * item. GetDataFromPoint finds the item by hit testing and climbing to its container.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;

#endregion

namespace PelneVan.Applications.Pxrite
{
    public static class ItemsControlDragDrop
    {
        public static void DragItem(ItemsControl control,
            DragDropEffects allowedEffects)
        {
            DragItem(control,
                data => true,
                allowedEffects);
        }

        public static void DragItem(ItemsControl control,
            Predicate<object> canDrag,
            DragDropEffects allowedEffects)
        {
            DragItem(control,
                canDrag,
                data => data,
                allowedEffects);
        }

        public static void DragItem(ItemsControl control,
            Predicate<object> canDrag,
            Converter<object, object> dataConverter,
            DragDropEffects allowedEffects)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            if (canDrag == null)
                throw new ArgumentNullException("canDrag");
            if (dataConverter == null)
                throw new ArgumentNullException("dataConverter");

            // Shared by the three handlers below; a non-null previewData means a press over an
            // item is waiting to become a drag.
            var previewData = default(object);
            var previewPos = new Point();

            control.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // A second press while one is already pending is ignored, keeping the first item
                // and origin.
                if (previewData != null) return;

                var point = e.GetPosition(control);
                previewData = GetDataFromPoint(control, point);
                previewPos = point;
            };

            control.MouseMove += (sender, e) =>
            {
                // A move without the left button held ends the pending press, as when the button
                // was released outside the control.
                if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed) previewData = null;
                if (previewData == null) return;

                var point = e.GetPosition(control);
                var diff = point - previewPos;
                // The drag starts only once either axis reaches the system minimum; with a 4-pixel
                // minimum, a move of (3, 3) returns and keeps waiting.
                if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;

                var data = default(object);

                if (canDrag(previewData))
                    data = dataConverter(previewData);
                // Cleared before the drag so the pending item is used only once, whether or not
                // canDrag allowed it.
                previewData = null;

                if (data == null) return;
                try
                {
                    // DoDragDrop blocks until the drop completes; a COMException from it is caught
                    // and dropped, so the gesture ends quietly.
                    DragDrop.DoDragDrop(control, data, allowedEffects);
                }
                catch (COMException)
                {
                }
            };
            control.PreviewMouseUp += (sender, e) =>
            {
                previewData = null;
            };
        }

        public static object GetDataFromPoint(ItemsControl control, Point point)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            var element = control.InputHitTest(point) as UIElement;
            if (element == null)
                return null;

            // Climbs from the hit element toward the control until ItemFromContainer recognises an
            // item container, and returns null if the climb reaches the control itself, as when
            // the press lands on empty space between items.
            var result = DependencyProperty.UnsetValue;
            while (result == DependencyProperty.UnsetValue)
            {
                result = control.ItemContainerGenerator.ItemFromContainer(element);
                if (result == DependencyProperty.UnsetValue)
                {
                    element = VisualTreeHelper.GetParent(element) as UIElement;
                    if (element == control) return null;
                }
            }

            return result;
        }
    }
}
