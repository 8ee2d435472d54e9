using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelveNex.Recorder.Core.Behaviors
{
    public static class ListViewBehavior
    {
        #region BringIntoView

        public static readonly DependencyProperty BringIntoViewProperty =
                     DependencyProperty.RegisterAttached("BringIntoView", typeof(object), typeof(ListViewBehavior),
                     new UIPropertyMetadata(null, OnBringIntoViewChanged));

        public static object GetBringIntoView(DependencyObject obj)
        {
            return obj.GetValue(BringIntoViewProperty);
        }

        public static void SetBringIntoView(DependencyObject obj, object value)
        {
            obj.SetValue(BringIntoViewProperty, value);
        }

        private static void OnBringIntoViewChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ListView)
            {
                var listView = (ListView)sender;
                // A null value is ignored, so clearing the bound item does not scroll.
                if (e.NewValue != null)
                    listView.ScrollIntoView(e.NewValue);
            }
        }
        #endregion

        #region RefreshList

        /// <summary>
        /// Registered as object with a bool default; the getter and change callback cast to bool,
        /// so only bool values may be set.
        /// </summary>
        public static readonly DependencyProperty RefreshListProperty =
                             DependencyProperty.RegisterAttached("RefreshList", typeof(object), typeof(ListViewBehavior),
                     new UIPropertyMetadata(false, OnRefreshListChanged));

        public static bool GetRefreshList(DependencyObject obj)
        {
            return (bool)obj.GetValue(RefreshListProperty);
        }

        public static void SetRefreshList(DependencyObject obj, bool value)
        {
            obj.SetValue(RefreshListProperty, value);
        }

        private static void OnRefreshListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ListView)
            {
                // Only a change to true refreshes; to refresh again the value has to return to
                // false first.
                if ((bool)e.NewValue)
                {
                    var listView = (ListView)sender;
                    listView.Items.Refresh();
                }
            }
        }
        #endregion

        #region IsMouseDirectlyOverItem

        /// <summary>
        /// Tracks the ListViewItem that the mouse is currently directly over.
        /// </summary>
        private static ListViewItem _currentItem = null;

        // We use this key for internal read-write access to the IsMouseDirectlyOverItemProperty.
        private static readonly DependencyPropertyKey IsMouseDirectlyOverItemKey =
            DependencyProperty.RegisterAttachedReadOnly("IsMouseDirectlyOverItem", typeof(bool), typeof(ListViewBehavior),
                new FrameworkPropertyMetadata(propertyChangedCallback: null,
                    coerceValueCallback: CalculateIsMouseDirectlyOverItem));

        /// <summary>
        /// Identifies the IsMouseDirectlyOverItem attached property.
        /// </summary>
        public static readonly DependencyProperty IsMouseDirectlyOverItemProperty =
            IsMouseDirectlyOverItemKey.DependencyProperty;

        /// <summary>
        /// Gets the value of the IsMouseDirectlyOverItem attached property.
        /// </summary>
        /// <param name="obj">Element from which to read the IsMouseDirectlyOverItem property.</param>
        /// <returns>The current value of the IsMouseDireclyOverItem property.</returns>
        /// <remarks>
        /// Note: This is read-only because a) it doesn't make sense to let users
        /// "tell" an item it is the one that's under the mouse, and b) it's much
        /// less work for us to calculate its value following Avalon's suggested
        /// pattern.
        /// </remarks>
        public static bool GetIsMouseDirectlyOverItem(DependencyObject obj)
        {
            // The stored value is never set; the coerce callback replaces it with a comparison
            // against the current item each time the property is invalidated.
            return (bool)obj.GetValue(IsMouseDirectlyOverItemProperty);
        }

        /// <summary>
        /// Calculates an appropriate value for the 
        /// ListViewBehavior.IsMouseDirectlyOverItem attached property when an item's
        /// actual value is read.
        /// </summary>
        /// <param name="item">The item that's having its IsMouseDirectlyOverItem value read.</param>
        /// <param name="value">The value currently stored in the IsMouseDirectlyOverItem property.</param>
        /// <returns>An appropriate value stating whether the item is "currently" directly over the mouse.</returns>
        private static object CalculateIsMouseDirectlyOverItem(DependencyObject item, object value)
        {
            // The item is considered directly under the mouse only while it is the tracked current item.
            if (item == _currentItem)
                return true;
            else
                return false;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Class handlers apply to every ListViewItem in the application. Mouse enter and leave use
        /// handledEventsToo so they still fire when a control marks them handled.
        /// </summary>
        static ListViewBehavior()
        {
            // Basic hooks, for IsMouseDirectlyOverItem.
            EventManager.RegisterClassHandler(typeof(ListViewItem),
                UIElement.MouseEnterEvent, new MouseEventHandler(OnMouseTransition), true);
            // Enter and leave share one handler because it ignores the sender and recomputes the
            // item from Mouse.DirectlyOver.
            EventManager.RegisterClassHandler(typeof(ListViewItem),
                UIElement.MouseLeaveEvent, new MouseEventHandler(OnMouseTransition), true);
            EventManager.RegisterClassHandler(typeof(ListViewItem),
                UpdateOverItemEvent, new RoutedEventHandler(OnUpdateOverItem));
        }

        /// <summary>
        /// Called when a list item has received the UpdateOverItem routed event
        /// and needs to reset its IsMouseDirectlyOverItem value.
        /// </summary>
        /// <param name="sender">List item to update.</param>
        /// <param name="args">Args associated with the event.</param>
        private static void OnUpdateOverItem(object sender, RoutedEventArgs args)
        {
            // The class handler is registered only for ListViewItem, so this cast always yields an
            // item.
            _currentItem = sender as ListViewItem;
            _currentItem.InvalidateProperty(IsMouseDirectlyOverItemProperty);
            // Marking the event handled stops the bubble at the innermost ListViewItem, so with
            // nested lists only that item becomes current.
            args.Handled = true;
        }


        /// <summary>
        /// Called when the mouse is moving over a list or over an item in the list.
        /// </summary>
        /// <param name="sender">List or item in list being moused-over.</param>
        /// <param name="args">Args associated with the event.</param>
        private static void OnMouseTransition(object sender, MouseEventArgs args)
        {
            lock (IsMouseDirectlyOverItemProperty)
            {
                // Clear the current item, if there is one.
                if (_currentItem != null)
                {
                    // The field is cleared before invalidating so the coerce callback returns
                    // false for the item being reset.
                    var itemToReset = _currentItem;
                    _currentItem = null;
                    itemToReset.InvalidateProperty(IsMouseDirectlyOverItemProperty);
                }

                // Grab the IInputElement the mouse is currently directly over and raise
                // the UpdateOverItem event on it; if it lies within a ListViewItem, that
                // item becomes the current item and invalidates its IsMouseDirectlyOverItem value.
                var directlyOver = Mouse.DirectlyOver;
                // With no element under the mouse, no item becomes current and every item reads
                // false.
                if (directlyOver != null)
                {
                    var eventArg = new RoutedEventArgs(UpdateOverItemEvent);
                    directlyOver.RaiseEvent(eventArg);
                }
            }
        }

        /// <summary>
        /// Static field initializers run before the static constructor body, so this event is
        /// already registered when the constructor uses it.
        /// </summary>
        private static readonly RoutedEvent UpdateOverItemEvent =
            EventManager.RegisterRoutedEvent("UpdateOverItem",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ListViewBehavior));
        #endregion
    }
}
