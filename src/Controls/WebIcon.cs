/*
 * Defines a user control exposing three dependency properties: a web session name, a session
 * marker text and a flag that shows or hides that marker. Each is registered with AffectsRender,
 * so changing any of them makes the control render again, and their defaults are null, null and
 * false.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.Recorder.Core.Controls
{
    public partial class WebIcon : UserControl
    {
        public WebIcon()
        {
            // Loads the control's XAML markup and connects its named elements.
            InitializeComponent();
        }

        // Web session name
        public string WebSessionName
        {
            // The wrappers only call GetValue and SetValue, because bindings and styles set the
            // dependency property directly without going through them, so any extra logic added
            // here would be skipped.
            get => (string)GetValue(WebSessionNameProperty);
            set => SetValue(WebSessionNameProperty, value);
        }

        // Session marker text
        public string SessionMarkerText
        {
            get => (string)GetValue(SessionMarkerTextProperty);
            set => SetValue(SessionMarkerTextProperty, value);
        }

        // Show or hide the session marker
        public bool ShowSessionMarker
        {
            get => (bool)GetValue(ShowSessionMarkerProperty);
            set => SetValue(ShowSessionMarkerProperty, value);
        }

        // Define the dependency property for WebSessionName
        public static readonly DependencyProperty WebSessionNameProperty =
            DependencyProperty.Register(
                nameof(WebSessionName),
                typeof(string),
                typeof(WebIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        // Define the dependency property for SessionMarkerText
        public static readonly DependencyProperty SessionMarkerTextProperty =
            DependencyProperty.Register(
                nameof(SessionMarkerText),
                typeof(string),
                typeof(WebIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        // Define the dependency property for ShowSessionMarker
        public static readonly DependencyProperty ShowSessionMarkerProperty =
            DependencyProperty.Register(
                nameof(ShowSessionMarker),
                typeof(bool),
                typeof(WebIcon),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
