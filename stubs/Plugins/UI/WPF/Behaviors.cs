// Stand-in for the BelveNex plugins' WPF behaviors: the attached flag that lets a control accept
// variables dropped on it.
using System.Windows;

namespace BelveNex.Plugins.UI.WPF.Behaviors
{
    public static class VariableTarget
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(VariableTarget), new PropertyMetadata(false));

        public static bool GetIsEnabled(DependencyObject element) => (bool)element.GetValue(IsEnabledProperty);
    }
}
