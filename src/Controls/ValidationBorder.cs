/*
 * A content control that adds only a FailedValidation boolean dependency property, false by
 * default, which can be set, bound or styled like any other property.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.Recorder.Core.Controls
{
    public class ValidationBorder : ContentControl
    {
        public bool FailedValidation
        {
            get { return (bool)GetValue(FailedValidationProperty); }
            set { SetValue(FailedValidationProperty, value); }
        }

        public static DependencyProperty FailedValidationProperty =
            DependencyProperty.Register("FailedValidation", typeof(bool), typeof(ValidationBorder), new PropertyMetadata(false));
    }
}
