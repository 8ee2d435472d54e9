/*
 * Provides WPF attached properties that drive focus and text selection from bindings. IsFocused
 * moves keyboard focus to an element, or to a ContentPresenter's content, when it is set to true,
 * and first selects all text in text and password boxes. SelectedText keeps a two-way binding in
 * step with a text box's selection. Its change callback subscribes to SelectionChanged once a
 * non-null value arrives, and the shared selection handler writes the current selection back
 * through SetSelectedText, which runs the callback again.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BelveNex.Recorder.Core.Controls;

namespace BelveNex.Recorder.Core.Behaviors
{
    public static class ControlBehavior
    {
        #region isFocused
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(
                name: "IsFocused",
                propertyType: typeof(bool),
                ownerType: typeof(ControlBehavior),
                defaultMetadata: new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// Only a change to true acts, and setting false does nothing, so the value must return to
        /// false before another true will focus again.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var focusDelay = 0;
            if ((bool)e.NewValue)
            {
                if (d is ContentPresenter)
                {
                    d = (DependencyObject)((ContentPresenter)d).Content;
                }

                // Content taken from a ContentPresenter must be a UIElement, or this cast throws.
                var uie = (UIElement)d;
                if (d is System.Windows.Controls.TextBox)
                {
                    ((System.Windows.Controls.TextBox)d).SelectAll();
                }
                else if (d is PasswordBox)
                {
                    ((PasswordBox)d).SelectAll();
                }

                // Focus is requested from a background task that waits focusDelay milliseconds,
                // zero here, and then calls Focus through the application dispatcher, since Focus
                // must run on the UI thread.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(focusDelay);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        uie.Focus();
                    }));
                });
            }
        }
        #endregion

        #region SelectedText

        /// <summary>
        /// Gets the text of the selection within this editor.
        /// </summary>
        public static readonly DependencyProperty SelectedTextProperty =
              DependencyProperty.RegisterAttached("SelectedText", typeof(string), typeof(ControlBehavior),
              new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedTextChanged));

        public static string GetSelectedText(DependencyObject obj)
        {
            return (string)obj.GetValue(SelectedTextProperty);
        }

        public static void SetSelectedText(DependencyObject obj, string value)
        {
            obj.SetValue(SelectedTextProperty, value);
        }

        /// <summary>
        /// The Controls.TextBox type is tested before the WPF TextBox, and both branches do the
        /// same work.
        /// </summary>
        private static void SelectedTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is Controls.TextBox)
            {
                var tb = obj as Controls.TextBox;
                // Subscription follows null transitions only: null to a value subscribes and a
                // value to null unsubscribes, so a change between two non-null strings keeps the
                // single handler in place.
                if (e.OldValue == null && e.NewValue != null)
                {
                    tb.SelectionChanged += tb_SelectionChanged;
                }
                else if (e.OldValue != null && e.NewValue == null)
                {
                    tb.SelectionChanged -= tb_SelectionChanged;
                }

                string newValue = e.NewValue as string;
                // Writing only when the text differs ends the loop in which the selection handler
                // sets this property and the callback would otherwise write the same text back.
                if (newValue != null && newValue != tb.SelectedText)
                {
                    tb.SelectedText = newValue;
                }
            }
            else if (obj is System.Windows.Controls.TextBox)
            {
                var tb = obj as System.Windows.Controls.TextBox;
                if (e.OldValue == null && e.NewValue != null)
                {
                    tb.SelectionChanged += tb_SelectionChanged;
                }
                else if (e.OldValue != null && e.NewValue == null)
                {
                    tb.SelectionChanged -= tb_SelectionChanged;
                }

                string newValue = e.NewValue as string;
                if (newValue != null && newValue != tb.SelectedText)
                {
                    tb.SelectedText = newValue;
                }
            }
        }

        /// <summary>
        /// Reads the current selection from whichever text box raised the event and stores it,
        /// which updates a two-way binding.
        /// </summary>
        private static void tb_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (sender is Controls.TextBox)
            {
                var tb = sender as Controls.TextBox;
                SetSelectedText(tb, tb.SelectedText);
            }
            else if (sender is System.Windows.Controls.TextBox)
            {
                var tb = sender as System.Windows.Controls.TextBox;
                SetSelectedText(tb, tb.SelectedText);
            }
        }
        #endregion
    }
}
