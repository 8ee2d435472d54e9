/*
 * Shows a string value as a label, cut to a measured width with an ellipsis, and keeps an editing
 * flag that a command with a string parameter switches. Value is a two-way dependency property.
 * When it changes, its callback raises PropertyChanged for the two computed properties, the cut
 * text and the tooltip, and their getters measure the text with the Windows Forms default font.
 * Reading the tooltip also sets the tooltip-enabled flag, so the tooltip shows only when the text
 * was cut.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using Color = System.Windows.Media.Color;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Markup;

namespace BelveNex.Recorder.Core.Controls
{
    /// <summary>
    /// Interaction logic for EditableLabel.xaml
    /// </summary>
    public partial class EditableLabel : UserControl, INotifyPropertyChanged
    {
        public EditableLabel()
        {
            InitializeComponent();
            this.CommandBindings.Add(new CommandBinding(this.EditingOverlaidTextCommand));
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Width threshold compared against the pixel widths that MSize returns; both the
        /// truncation and the tooltip decision use it.
        /// </summary>
        protected readonly int MSize32 = 295;
        private bool _editableLabelToolTipEnabled = true;

        public static readonly DependencyProperty ValueProperty =
               DependencyProperty.Register("Value", typeof(string), typeof(EditableLabel),
                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                       new PropertyChangedCallback(OnValuePropertyChanged)));

        /// <summary>
        /// The two computed properties have no backing fields, so bindings only re-read them when
        /// this raises PropertyChanged for them; the strings must match those property names
        /// exactly.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var c = d as EditableLabel;
            if (c != null)
            {
                c.OnPropertyChanged("EditableLabelToolTip");
                c.OnPropertyChanged("EditableLabel32MSize");
            }
        }

        public string EditableLabelToolTip
        {
            // Text wider than the threshold returns the full value and enables the tooltip; text
            // at or below it, including null, which measures as zero, returns empty and disables
            // it.
            get
            {
                if (MSize(Value) > MSize32)
                {
                    EditableLabelToolTipEnabled = true;
                    return Value;
                }

                else
                {
                    EditableLabelToolTipEnabled = false;
                    return string.Empty;

                }
            }
        }

        /// <summary>
        /// Returns empty for null or empty input and the input unchanged if it fits. Otherwise it
        /// returns the shortest prefix whose width reaches the threshold, followed by "...". For
        /// example, if the measured width first reaches 295 after 8 of 10 characters, the result is
        /// those 8 characters plus "...".
        /// </summary>
        protected string ConvertTo32MSize(string s)
        {
            string returnString = string.Empty;

            if (string.IsNullOrEmpty(s))
                return string.Empty;

            else if (MSize(s) <= MSize32)
                return s;

            else
            {
                for (int i = 0; i < s.Length; i++)
                {
                    returnString += s[i].ToString();
                    if (MSize(returnString) >= MSize32)
                    {
                        break;
                    }
                }
                // If only the whole string reaches the threshold, the loop ends without cutting
                // anything and no ellipsis is added.
                if (returnString.Length < s.Length)
                    returnString += "...";
                return returnString;
            }
        }

        /// <summary>
        /// Measures in pixels with TextRenderer and the system default font, not with the font the
        /// control renders in; null or empty counts as zero width.
        /// </summary>
        protected int MSize(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            else
                return System.Windows.Forms.TextRenderer.MeasureText(s, System.Drawing.SystemFonts.DefaultFont).Width;
        }

        private bool _isEditingOverlaidText;
        public bool IsEditingOverlaidText
        {
            get { return _isEditingOverlaidText; }
            set { _isEditingOverlaidText = value; OnPropertyChanged(); }
        }

        private RelayCommand<string> _editingOverlaidTextCommand;
        public ICommand EditingOverlaidTextCommand => _editingOverlaidTextCommand ??
                                   (_editingOverlaidTextCommand = new RelayCommand<string>(EditingOverlaidTextCommandExecuted));

        /// <summary>
        /// Only the exact, case-sensitive string "true" turns editing on; null or any other value,
        /// such as "True", turns it off.
        /// </summary>
        private void EditingOverlaidTextCommandExecuted(string parameter)
        {
            if (parameter != null && parameter.Equals("true"))
            {
                IsEditingOverlaidText = true;
            }
            else
            {
                IsEditingOverlaidText = false;
            }
        }

        public bool EditableLabelToolTipEnabled
        {
            get { return _editableLabelToolTipEnabled; }
            set
            {
                _editableLabelToolTipEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Recomputed from Value on every read, so each read repeats the per-character measuring
        /// loop for long text.
        /// </summary>
        public string EditableLabel32MSize
        {
            get { return ConvertTo32MSize(Value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
