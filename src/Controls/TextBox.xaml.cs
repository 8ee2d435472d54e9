/*
 * Wraps an inner WPF text box (txtBox) in a user control. It adds bindable Text and SelectedText
 * properties, an optional file, save or folder picker button, an expression-builder button,
 * validation feedback and drag-over highlighting. Dependency property callbacks turn Text and
 * SelectedText changes into bubbling TextChanged and SelectionChanged routed events, and the inner
 * box's selection changes are copied back into SelectedText. Clicking the picker button lets a
 * FileBrowserButtonClicked subscriber take over first; otherwise it opens the dialog chosen by
 * FileBrowser and writes the picked path into the inner box before raising FileChanged.
 * FailValidation sets a flag, animates a red border and fades in an error tooltip, and a later
 * edit, loss of focus or expression-builder click reverses it through ClearValidationError.
 */
using BelveNex.Plugins.UI.WPF.Behaviors;
using BelveNex.Plugins.UI.WPF.Controls;
using BelveNex.Resources.Plugins;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using UserControl = System.Windows.Controls.UserControl;

namespace BelveNex.Recorder.Core.Controls
{
    /// <summary>
    /// Interaction logic for TextBox.xaml
    /// </summary>
    public partial class TextBox : UserControl, IValidatingControl, IExpressionBuilderControl
    {
        // Declare a routed event "ButtonClick" for this control.
        public static readonly RoutedEvent ButtonClickEvent =
            EventManager.RegisterRoutedEvent("ButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextBox));

        // Make a CLR event wrapper so other classes don't need to use the routed event syntax.
        public event RoutedEventHandler ButtonClick
        {
            // ButtonClick is raised by btnLaunchEb_Click, and only while
            // IsExpressionBuilderEnabled is true. Handlers see this control as the source and can
            // mark the event handled to stop it bubbling further.
            add { AddHandler(ButtonClickEvent, value); }
            remove { RemoveHandler(ButtonClickEvent, value); }
        }

        #region Events

        /// <summary>
        /// TextChanged routed event
        /// </summary>
        public static readonly RoutedEvent TextChangedEvent =
            EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(TextBox));

        /// <summary>
        /// Looks for TextChanged event
        /// </summary>
        public event RoutedPropertyChangedEventHandler<string> TextChanged
        {
            // Raised from the Text dependency property callback, so it fires for bindings and code
            // assignments alike, carrying the old and new string. WPF calls that callback only
            // when the value actually changes.
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        /// <summary>
        /// SelectionChanged routed event
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(TextBox));

        /// <summary>
        /// Looks for SelectionChanged event
        /// </summary>
        public event RoutedPropertyChangedEventHandler<string> SelectionChanged
        {
            // Raised from the SelectedText property callback, whether the new selection came from
            // the inner box or from a binding.
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }


        // Declare a routed event for this control.
        public static readonly RoutedEvent FileChangedEvent =
            EventManager.RegisterRoutedEvent("FileChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(TextBox));

        // Make a CLR event wrapper so other classes don't need to use the routed event syntax.
        public event RoutedPropertyChangedEventHandler<string> FileChanged
        {
            // FileChanged fires only after a picker returns a path, with the inner box's text
            // before and after the path was written. Cancelling or a failed dialog raises nothing.
            add { AddHandler(FileChangedEvent, value); }
            remove { RemoveHandler(FileChangedEvent, value); }
        }

		/// <summary>
		/// Plain CLR event offered to subscribers before any built-in dialog opens; setting Handled
		/// on its arguments suppresses the dialog entirely.
		/// </summary>
		public event OnFileBrowserButtonClicked FileBrowserButtonClicked;

		#endregion

		#region Properties

		#region FileBrowserTypeProperty
		/// <summary>
		/// Chooses what btnLaunchFs_Click opens: FileOpen, SaveFile or FolderBrowserDialog. With
		/// the default None no dialog opens, though FileBrowserButtonClicked subscribers are still
		/// called.
		/// </summary>
		[Category("File Browser")]
        [Description("Toggles file browser mode.")]
        public static readonly DependencyProperty FileBrowserProperty =
            DependencyProperty.Register("FileBrowser", typeof(FileBrowserMode), typeof(TextBox), new FrameworkPropertyMetadata(FileBrowserMode.None, FrameworkPropertyMetadataOptions.AffectsRender));
        #endregion
        
        #region DefaultExtensionProperty
        /// <summary>
        /// Passed as DefaultExt to both file dialogs, on the first attempt and on the retry; the
        /// folder picker does not use it.
        /// </summary>
        [Category("File Browser")]
        [Description("Default extension for the file browser window.")]
        public static readonly DependencyProperty DefaultExtensionProperty =
            DependencyProperty.Register("DefaultExtension", typeof(string), typeof(TextBox), new FrameworkPropertyMetadata("*.*", FrameworkPropertyMetadataOptions.None));
        #endregion

        #region FileFilterProperty
        /// <summary>
        /// Filter string for both file dialogs, kept on the first attempt and on the retry.
        /// </summary>
        [Category("File Browser")]
        [Description("File filter for the file browser window.")]
        public static readonly DependencyProperty FileFilterProperty =
            DependencyProperty.Register("FileFilter", typeof(string), typeof(TextBox), new FrameworkPropertyMetadata(R.DefaultFileFilter, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region FileDialogTitleProperty
        /// <summary>
        /// Title for both file dialogs; the folder picker is opened without it.
        /// </summary>
        [Category("File Browser")]
        [Description("Title for the file browser dialog.")]
        public static readonly DependencyProperty FileDialogTitleProperty =
            DependencyProperty.Register("FileDialogTitle", typeof(string), typeof(TextBox), new FrameworkPropertyMetadata(R.DefaultFileDialogTitle, FrameworkPropertyMetadataOptions.None));

        #endregion
        
        #region TextProperty

        /// <summary>
        /// WPF invokes this static callback only when Text takes a different value. It forwards the
        /// change as a TextChanged routed event through the overridable instance method.
        /// </summary>
        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            TextBox textbox = (TextBox)obj;
            RoutedPropertyChangedEventArgs<string> routedArgs = new RoutedPropertyChangedEventArgs<string>((string)args.OldValue, (string)args.NewValue, TextBox.TextChangedEvent);
            textbox.OnTextChanged(routedArgs);
        }

        /// <summary>
        /// Text starts as null and binds two-way by default, so a binding on it writes changes back
        /// to its source without setting Mode.
        /// </summary>
        [Category("Common")]
        [Description("Text to be displayed.")]
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));
        #endregion

        #region SelectedTextProperty
        /// <summary>
        /// Keeps SelectedText and the inner box's selection in step in both directions, then raises
        /// SelectionChanged.
        /// </summary>
        private static void OnSelectedTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            TextBox textbox = (TextBox)obj;
            // A value set by a binding or style replaces the inner box's selection, as the setter
            // does; the inner box's own changes come back equal and write nothing.
            if (args.NewValue is string text && text != textbox.txtBox.SelectedText)
                textbox.txtBox.SelectedText = text;
            // A null new value skips the write above but still raises SelectionChanged.
            RoutedPropertyChangedEventArgs<string> routedArgs = new RoutedPropertyChangedEventArgs<string>((string)args.OldValue, (string)args.NewValue, TextBox.SelectionChangedEvent);
            textbox.OnSelectionChanged(routedArgs);
        }

        /// <summary>
        /// Two-way by default, like Text, so a bound source receives the inner box's selection as
        /// it changes.
        /// </summary>
        [Category("Common")]
        [Description("Selected Text.")]
        public static readonly DependencyProperty SelectedTextProperty =
            DependencyProperty.Register("SelectedText", typeof(string), typeof(TextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTextChanged));
        #endregion
        
        #region AcceptsReturnProperty
        /// <summary>
        /// Unlike the other options, this one is flagged AffectsMeasure, so toggling it makes WPF
        /// re-measure the control.
        /// </summary>
        [Category("Common")]
        [Description("Toggles whether textbox can accept multi-line input.")]
        public static readonly DependencyProperty AcceptsReturnProperty =
            DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));
        #endregion

        #region AcceptsTabProperty
        [Category("Common")]
        [Description("Toggles whether textbox can accept tabbed input.")]
        public static readonly DependencyProperty AcceptsTabProperty =
            DependencyProperty.Register("AcceptsTab", typeof(bool), typeof(TextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region TextWrappingProperty
        [Category("Text")]
        [Description("Controls text wrapping mode.")]
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new FrameworkPropertyMetadata(TextWrapping.NoWrap, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region IsExpressionBuilderEnabledProperty
        /// <summary>
        /// Defaults to true. When false, the expression-builder button's click is ignored and no
        /// right padding is reserved on keyboard focus.
        /// </summary>
        [Category("Common")]
        [Description("Shows/hides expression builder button.")]
        public static readonly DependencyProperty IsExpressionBuilderEnabledProperty =
            DependencyProperty.Register("IsExpressionBuilderEnabled", typeof(bool), typeof(TextBox), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
        #endregion
        
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string FileDialogTitle
        {
            get { return (string)GetValue(FileDialogTitleProperty); }
            set { SetValue(FileDialogTitleProperty, value); }
        }

        /// <summary>
        /// Reading returns the dependency property, but writing goes to the inner box's selection.
        /// The property then follows whatever selection the inner box reports through
        /// txtBox_SelectionChanged.
        /// </summary>
        public string SelectedText
        {
            get { return (string)GetValue(SelectedTextProperty); }
            set { txtBox.SelectedText = value; }
        }

        public FileBrowserMode FileBrowser
        {
            get { return (FileBrowserMode)GetValue(FileBrowserProperty); }
            set { SetValue(FileBrowserProperty, value); }
        }

        public string FileFilter
        {
            get { return (string)GetValue(FileFilterProperty); }
            set { SetValue(FileFilterProperty, value); }
        }

        public string DefaultExtension
        {
            get { return (string)GetValue(DefaultExtensionProperty); }
            set { SetValue(DefaultExtensionProperty, value); }
        }

        public bool AcceptsReturn
        {
            get { return (bool)GetValue(AcceptsReturnProperty); }
            set { SetValue(AcceptsReturnProperty, value); }
        }

        public bool AcceptsTab
        {
            get { return (bool)GetValue(AcceptsTabProperty); }
            set { SetValue(AcceptsTabProperty, value); }
        }
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public bool IsExpressionBuilderEnabled
        {
            get { return (bool)GetValue(IsExpressionBuilderEnabledProperty); }
            set { SetValue(IsExpressionBuilderEnabledProperty, value); }
        }

        /// <summary>
        /// Not a dependency property, so it cannot be bound or styled; it reads and writes the
        /// inner box's caret position directly.
        /// </summary>
        public int CaretIndex
        {
            get { return txtBox.CaretIndex; }
            set { txtBox.CaretIndex = value; }
        }

        #endregion

        public TextBox()
        {
            // Must run first, because the handlers below attach to txtBox and btnLaunchFs, which
            // it creates from the XAML.
            InitializeComponent();

            // bubble focus to inner text box
            GotFocus += (object s, RoutedEventArgs e) =>
            {
                // Focus landing on the user control, or bubbling up to it, is redirected to the
                // inner box once. Marking it handled keeps ancestors and later passes from
                // redirecting it again.
                if (!e.Handled)
                {
                    txtBox.Focus();
                    e.Handled = true;
                }
            };

            // don't transfer focus to eb button - bubbling this event up will result in a focus bounce back to txtBox
            btnLaunchFs.GotFocus += (object s, RoutedEventArgs e) => { e.Handled = true; };

            // clear validation on lost focus and text changed events
            txtBox.LostFocus += (object s, RoutedEventArgs e) => { ClearValidationError(); };
            // Every edit clears a shown validation error, including edits made by code, such as
            // the picker writing its result.
            txtBox.TextChanged += (object s, TextChangedEventArgs e) => { ClearValidationError(); };
        }
        
        #region Event Handlers

        /// <summary>
        /// Overridable hook. A derived control can alter or suppress the TextChanged routed event
        /// by overriding it without calling the base.
        /// </summary>
        protected virtual void OnTextChanged(RoutedPropertyChangedEventArgs<string> args)
        {
            RaiseEvent(args);
        }

        /// <summary>
        /// Same hook for SelectionChanged, called from the SelectedText property callback.
        /// </summary>
        protected virtual void OnSelectionChanged(RoutedPropertyChangedEventArgs<string> args)
        {
            RaiseEvent(args);
        }

        private void btnLaunchEb_Click(object sender, RoutedEventArgs e)
        {
            // When disabled, the click is swallowed: no validation clearing and no ButtonClick
            // event.
            if (IsExpressionBuilderEnabled)
            {
                ClearValidationError();
                RoutedEventArgs ButtonClickRoutedEventArgs = new RoutedEventArgs(ButtonClickEvent, this);

                // Raise the event, which will bubble up through the element tree.
                RaiseEvent(ButtonClickRoutedEventArgs);
            }
        }

        private void btnLaunchFs_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers run synchronously before any dialog. Handled starts false, so the
            // built-in dialog opens unless a subscriber sets it.
            if (FileBrowserButtonClicked != null)
            {
                var args = new FileBrowserButtonClickedEventArgs() { Handled = false };
                FileBrowserButtonClicked(this, args);
                if (args.Handled)
                    return;
            }

            // The inner box's current text seeds the dialog's file name and initial folder.
            string filePath = txtBox.Text;
            string outputFilePath = null;
            string initialDirectory = null;

            // Text beginning with a double quote is unwrapped. For example, "C:\My Dir\app.exe" -x
            // becomes C:\My Dir\app.exe: leading quotes are trimmed, then everything from the next
            // quote on is cut. With no closing quote the whole remainder is kept.
            if (filePath.StartsWith("\""))
            {
                filePath = filePath.TrimStart('"');
                if (filePath.IndexOf('"') > -1)
                    filePath = filePath.Substring(0, filePath.IndexOf('"'));
            }
            
            // Only the two file dialogs get a derived initial folder: the parent directory of the
            // text, e.g. C:\Data for C:\Data\log.txt. Any exception while building it, such as for
            // empty or malformed text, leaves it null, and the dialog opens without one.
            if (FileBrowser == FileBrowserMode.FileOpen || FileBrowser == FileBrowserMode.SaveFile)
            {
                try
                {
                    FileInfo file = new FileInfo(filePath);
                    initialDirectory = file.Directory.ToString();
                }
                catch
                {
                    initialDirectory = null;
                }
            }

            // Each dialog gets two tries. The first uses the current text as file name and initial
            // folder; if showing it throws, a fresh dialog without them is shown. If that throws
            // too, an error message box appears and no path is returned.
            if (FileBrowser == FileBrowserMode.FileOpen)
            {
                var dialog = new Microsoft.Win32.OpenFileDialog()
                {
                    Title = FileDialogTitle,
                    FileName = filePath,
                    DefaultExt = DefaultExtension,
                    Filter = FileFilter,
                    InitialDirectory = initialDirectory
                };

                try
                {
                    // ShowDialog returns a nullable bool, and only an explicit true yields a path,
                    // so cancel or close leaves outputFilePath null.
                    if (dialog.ShowDialog() == true)
                        outputFilePath = dialog.FileName;
                }
                catch
                {
                    dialog = new Microsoft.Win32.OpenFileDialog()
                    {
                        Title = FileDialogTitle,
                        DefaultExt = DefaultExtension,
                        Filter = FileFilter,
                    };

                    try
                    {
                        if (dialog.ShowDialog() == true)
                            outputFilePath = dialog.FileName;
                    }
                    catch
                    {
                        MessageBox.Show(R.CommonDialogError, R.Error);
                    }
                }
            }
            else if (FileBrowser == FileBrowserMode.SaveFile)
            {
                // Existence checks are off, so a name for a file or folder that does not exist yet
                // is returned as typed without the dialog objecting.
                var dialog = new Microsoft.Win32.SaveFileDialog()
                {
                    Title = FileDialogTitle,
                    FileName = filePath,
                    DefaultExt = DefaultExtension,
                    Filter = FileFilter,
                    InitialDirectory = initialDirectory,
                    CheckFileExists = false,
                    CheckPathExists = false
                };

                try
                {
                    if (dialog.ShowDialog() == true)
                        outputFilePath = dialog.FileName;
                }
                catch
                {
                    // The retry keeps both existence switches off but drops the file name and
                    // initial folder.
                    dialog = new Microsoft.Win32.SaveFileDialog()
                    {
                        Title = FileDialogTitle,
                        DefaultExt = DefaultExtension,
                        Filter = FileFilter,
                        CheckFileExists = false,
                        CheckPathExists = false
                    };

                    try
                    {
                        if (dialog.ShowDialog() == true)
                            outputFilePath = dialog.FileName;
                    }
                    catch
                    {
                        MessageBox.Show(R.CommonDialogError, R.Error);
                    }
                }
            }
            else if (FileBrowser == FileBrowserMode.FolderBrowserDialog)
            {
                // The current text is used both as the initial folder and default name; if either
                // is rejected, the retry opens a folder dialog with neither.
                var dialog = new CommonOpenFileDialog() { IsFolderPicker = true, DefaultFileName = filePath, InitialDirectory = filePath };

                try
                {
                    // Only CommonFileDialogResult.Ok takes the picked folder path; any other
                    // result leaves outputFilePath null.
                    if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        outputFilePath = dialog.FileName;
                    }
                }
                catch
                {
                    // The retry keeps only IsFolderPicker, so this fallback still picks a folder.
                    dialog.Dispose();
                    dialog = new CommonOpenFileDialog() { IsFolderPicker = true };
                    try
                    {
                        if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                        {
                            outputFilePath = dialog.FileName;
                        }
                    }
                    catch
                    {
                        MessageBox.Show(R.CommonDialogError, R.Error);
                    }
                }
                // Disposes whichever dialog is current at this point. On the retry path that is
                // the second one, the first having been disposed in the catch.
                dialog.Dispose();
            }

            // Null means the dialog was cancelled, failed, or FileBrowser opened none, and the
            // text is left untouched.
            if (outputFilePath != null)
            {
                // The arguments are built before the text is overwritten, so OldValue holds the
                // previous text. The new text is in place before FileChanged fires, so handlers
                // already see it.
                var newArgs = new RoutedPropertyChangedEventArgs<string>(txtBox.Text, outputFilePath, TextBox.FileChangedEvent);
                txtBox.Text = outputFilePath;
                RaiseEvent(newArgs);
            }
        }
        #endregion

        #region Methods

        public void SelectAll()
        {
            txtBox.SelectAll();
        }
        
        // clears validation error
        private void ClearValidationError()
        {
            // Only undoes the visuals after a failure. The flag is reset either way, so calls made
            // while nothing has failed animate nothing.
            if (failedValidation)
            {
                // The tooltip fades from 1 to 0 over 1000 ms. It is hidden by opacity alone;
                // IsOpen is not changed here.
                ttErrorMessage.BeginAnimation(OpacityProperty, GetFadeOutAnimation(1000));

                // A new red brush replaces the validation border's brush before the color fade, so
                // the fade always starts from red and does not run on the brush FailValidation
                // animated.
                bdValidationBorder.BorderBrush = new SolidColorBrush(Colors.Red);

                ColorAnimation animation = new ColorAnimation();
                animation.From = Colors.Red;
                animation.To = Colors.Transparent;
                animation.Duration = new Duration(new TimeSpan(0, 0, 1));

                // Restores the inner box's own 1-unit border, which FailValidation sets to 0 while
                // the validation border shows.
                txtBox.BorderThickness = new Thickness(1);
                bdValidationBorder.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            }

            failedValidation = false;
        }

        // invisible fade in animation
        private DoubleAnimation GetFadeInAnimation(int milliseconds)
        {
            // Builds a fresh 0 to 1 opacity animation of the given length; FailValidation passes
            // 1000 ms for the error tooltip.
            var doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 0.0;
            doubleAnimation.To = 1.0;
            doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(milliseconds));
            return doubleAnimation;
        }

        // invisible fade out animation
        private DoubleAnimation GetFadeOutAnimation(int milliseconds)
        {
            // Builds the reverse, 1 to 0; ClearValidationError uses it with 1000 ms to fade the
            // tooltip away.
            var doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 1.0;
            doubleAnimation.To = 0.0;
            doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(milliseconds));
            return doubleAnimation;
        }
        #endregion

        #region IValidatingControl

		/// <summary>
		/// Set by FailValidation and reset by ClearValidationError; it gates whether clearing plays
		/// the fade-out animations.
		/// </summary>
		private bool failedValidation = false;

		/// <summary>
		/// The validation border fades from the inner box's border color to red over one second.
		/// The message appears in a fading-in tooltip placed on the inner box, the inner border is
		/// hidden, and focus moves into the control.
		/// </summary>
		public void FailValidation(string message)
        {
            failedValidation = true;

            ColorAnimation animation = new ColorAnimation();

            // When the cast fails, From stays unset and the animation starts from the brush's base
            // value, which is the transparent color set below.
            try
            {
                animation.From = ((SolidColorBrush)txtBox.BorderBrush).Color; //this may fail if BorderBrush is not a solid color brush, but should be anyways
            }
            catch
            { }

            animation.To = Colors.Red;
            animation.Duration = new Duration(new TimeSpan(0, 0, 1));

            // Each failure gets its own brush, so animating its color touches no other element's
            // brush.
            bdValidationBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
            bdValidationBorder.BorderThickness = new Thickness(1);

            bdValidationBorder.BorderBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);

            ttErrorMessage.PlacementTarget = txtBox;
            ttErrorMessage.Content = message;
            ttErrorMessage.Visibility = Visibility.Visible;
            // Opening the tooltip from code shows it without the pointer hovering; its content is
            // the caller's message.
            ttErrorMessage.IsOpen = true;

            ttErrorMessage.BeginAnimation(OpacityProperty, GetFadeInAnimation(1000));
            txtBox.BorderThickness = new Thickness(0);
            // Focus on the user control is forwarded to the inner box by the GotFocus handler set
            // up in the constructor.
            Focus();
        }
        #endregion
        #region IDragRequireControl
        private void txtBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Every drag-over is marked handled in the tunneling phase, so handlers later on the
            // route never see it.
            e.Handled = true;
        }

        private void txtBox_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // Reacts only to drags carrying data in the SourceSocket format, and only when
            // VariableTarget.GetIsEnabled returns true for this control; other drags pass through
            // unhandled.
            if (!e.Handled)
            {
                if (e.Data.GetDataPresent("SourceSocket") && VariableTarget.GetIsEnabled(this))
                {
                    // Fades the feedback element to 0.3 opacity in 100 ms. Starting from its
                    // current opacity lets a fade interrupted by a quick leave and re-enter
                    // continue without a jump.
                    DoubleAnimation animation = new DoubleAnimation
                    {
                        From = feedbackCtl.Opacity,
                        To = 0.3,
                        Duration = new Duration(TimeSpan.FromMilliseconds(100))
                    };
                    Storyboard.SetTarget(animation, feedbackCtl);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));

                    Storyboard storyBoard = new Storyboard();
                    storyBoard.Children.Add(animation);
                    storyBoard.Begin();
                    e.Handled = true;
                }
            }
        }

        private void txtBox_PreviewDragLeave(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                // Same test as on enter; the feedback element fades back to 0.
                if (e.Data.GetDataPresent("SourceSocket") && VariableTarget.GetIsEnabled(this))
                {
                    DoubleAnimation animation = new DoubleAnimation
                    {
                        From = feedbackCtl.Opacity,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromMilliseconds(100))
                    };
                    Storyboard.SetTarget(animation, feedbackCtl);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));

                    Storyboard storyBoard = new Storyboard();
                    storyBoard.Children.Add(animation);
                    storyBoard.Begin();
                    e.Handled = true;
                }
            }
        }

        private void txtBox_PreviewDrop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                // Hides the highlight on drop but, unlike enter and leave, leaves the event
                // unhandled, so the drop continues along the route to other handlers.
                if (e.Data.GetDataPresent("SourceSocket") && VariableTarget.GetIsEnabled(this))
                {
                    DoubleAnimation animation = new DoubleAnimation
                    {
                        From = feedbackCtl.Opacity,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromMilliseconds(100))
                    };
                    Storyboard.SetTarget(animation, feedbackCtl);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));

                    Storyboard storyBoard = new Storyboard();
                    storyBoard.Children.Add(animation);
                    storyBoard.Begin();
                }
            }
        }
        #endregion


        // used to keep track of scrollbar visibility
        ScrollViewer sViewer = null;
        /// <summary>
        /// The inner box's ScrollViewer is looked up once from its template part PART_ContentHost
        /// and cached in sViewer. While its vertical scrollbar is visible, the expression-builder
        /// button gets a 19-unit right margin; otherwise the margin is zero.
        /// </summary>
        private void txtBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sViewer == null)
                sViewer = (ScrollViewer)txtBox.Template.FindName("PART_ContentHost", txtBox);

            // adjust expression builder button
            if (sViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                btnLaunchEb.Margin = new Thickness(0, 0, 19, 0);
            else
                btnLaunchEb.Margin = new Thickness(0);

        }

        /// <summary>
        /// While the inner box has keyboard focus and the expression builder is enabled, 10 units
        /// of right padding are reserved. Losing keyboard focus always resets the padding to 0.
        /// </summary>
        private void txtBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsExpressionBuilderEnabled)
            {
                txtBox.Padding = new Thickness(0, 0, 10, 0);
            }
            else
            {
                txtBox.Padding = new Thickness(0);
            }
        }

        private void txtBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtBox.Padding = new Thickness(0);
        }

        /// <summary>
        /// Copies the inner box's selection into SelectedText. When it differs, the property
        /// callback finds it equal to the inner selection, writes nothing back, and raises
        /// SelectionChanged.
        /// </summary>
        private void txtBox_SelectionChanged(object obj, RoutedEventArgs args)
        {
            SetValue(SelectedTextProperty, txtBox.SelectedText);
        }
    }
}
