/*
 * Stand-in for Telerik's DragDropManager, which no package registry here serves. It drags with
 * WPF's own DragDrop: pressing on an item of an ItemsControl and moving the mouse raises
 * DragInitialize with that item's container as OriginalSource, shows its DragVisual beside the
 * mouse, and drags the Data the handler set; GiveFeedback and Drop are passed on to the handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public static class DragDropManager
    {
        public static void AddDragInitializeHandler(UIElement element, EventHandler<DragInitializeEventArgs> handler)
        {
            Point? pressedAt = null;
            element.PreviewMouseLeftButtonDown += (sender, e) => pressedAt = e.GetPosition(element);
            element.PreviewMouseMove += (sender, e) =>
            {
                if (pressedAt == null || e.LeftButton != MouseButtonState.Pressed)
                {
                    pressedAt = null;
                    return;
                }

                Vector moved = e.GetPosition(element) - pressedAt.Value;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                pressedAt = null;
                DependencyObject item = ItemsControl.ContainerFromElement(element as ItemsControl, e.OriginalSource as DependencyObject);
                if (item == null)
                {
                    return;
                }

                DragInitializeEventArgs args = new DragInitializeEventArgs() { OriginalSource = item };
                handler(element, args);
                if (args.Data == null)
                {
                    return;
                }

                // PlacementMode.Mouse puts the popup where the mouse is when it opens, and it
                // stays there through the drag; Telerik's drag visual instead moves with the
                // cursor.
                Popup dragVisual = new Popup() { Child = args.DragVisual as UIElement, Placement = PlacementMode.Mouse, AllowsTransparency = true, IsHitTestVisible = false };
                dragVisual.IsOpen = true;
                try
                {
                    System.Windows.DragDrop.DoDragDrop(element, args.Data, args.AllowedEffects);
                }
                finally
                {
                    dragVisual.IsOpen = false;
                }
            };
        }

        public static void AddGiveFeedbackHandler(UIElement element, EventHandler<GiveFeedbackEventArgs> handler)
        {
            element.GiveFeedback += (sender, e) => handler(element, new GiveFeedbackEventArgs(e));
        }

        public static void AddDropHandler(UIElement element, EventHandler<DragEventArgs> handler)
        {
            element.Drop += (sender, e) => handler(element, new DragEventArgs() { Data = e.Data, OriginalSource = e.OriginalSource });
        }
    }

    public static class DragDropPayloadManager
    {
        /// <summary>
        /// The payload is a plain WPF DataObject; no data converter is used.
        /// </summary>
        public static DataObject GeneratePayload(object dataConverter)
        {
            return new DataObject();
        }
    }

    public class DragInitializeEventArgs : EventArgs
    {
        public DragDropEffects AllowedEffects { get; set; }

        public object OriginalSource { get; set; }

        public object Data { get; set; }

        public object DragVisual { get; set; }
    }

    public class DragEventArgs : EventArgs
    {
        public object Data { get; set; }

        public object OriginalSource { get; set; }
    }

    public class GiveFeedbackEventArgs : EventArgs
    {
        private readonly System.Windows.GiveFeedbackEventArgs _feedback;

        public GiveFeedbackEventArgs(System.Windows.GiveFeedbackEventArgs feedback)
        {
            _feedback = feedback;
        }

        public bool Handled { get { return _feedback.Handled; } set { _feedback.Handled = value; } }

        public void SetCursor(Cursor cursor)
        {
            _feedback.UseDefaultCursors = false;
            Mouse.SetCursor(cursor);
        }
    }
}
