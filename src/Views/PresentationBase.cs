/*
 * Base user control for dialog content: the host window assigns itself to ParentWindow, so derived
 * views can close it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.Recorder.Core.Views
{
    public class PresentationBase : UserControl
    {
        #region Dependency Properties
        private static DependencyProperty ParentWindowProperty;
        #endregion

        public Window ParentWindow
        {
            get { return (Window)GetValue(ParentWindowProperty); }
            set { SetValue(ParentWindowProperty, value); }
        }

        static PresentationBase()
        {
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata();
            // Registered once in the static constructor with empty metadata, so ParentWindow is
            // null until a host sets it.
            ParentWindowProperty = DependencyProperty.Register("ParentWindow", typeof(Window), typeof(PresentationBase), metadata);
        }
    }
}
