/*
 * Dialog content that collects a web session name, a URL and a browser chosen from a supplied
 * list. The constructor pairs each browser type with its label in BrowserList and preselects the
 * first one. The values live in dependency properties, so the XAML can bind to them. The
 * save-and-open handler runs Validate, which shows a message beside each empty field. It closes
 * the hosting window with a true dialog result only when both fields hold text. When the view
 * loads, the URL box takes focus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Resources.Recorder;
using RecorderResources = BelveNex.Resources.Recorder.Recorder;

namespace BelveNex.Recorder.Core.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for OpenWebSessionView.xaml
    /// </summary>
    public partial class OpenWebSessionView : PresentationBase
    {
        /// <summary>
        /// The name is stored as given, even if null or blank; it is checked only when the user
        /// confirms.
        /// </summary>
        public OpenWebSessionView(string name, IEnumerable<BrowserType> supportedBrowserList)
        {
            InitializeComponent();

            WebSessionName = name;

            if (supportedBrowserList == null)
            {
                throw new ArgumentNullException("supportedBrowserList");
            }

            // ToDictionary throws ArgumentException if a browser type appears twice, so each type
            // must be supplied once; each key is paired with its display label.
            BrowserList = new ObservableCollection<KeyValuePair<BrowserType, string>>
                (supportedBrowserList.ToDictionary(x => x, x => x.GetLabel()));
            // First throws InvalidOperationException on an empty list, so at least one browser
            // must be supplied; this choice replaces the ChromeNet default from the metadata.
            SelectedBrowser = BrowserList.First().Key;
        }

        private static readonly DependencyProperty WebSessionNameProperty =
            DependencyProperty.Register("WebSessionName", typeof(string), typeof(OpenWebSessionView),
                new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty WebSessionNameErrorsProperty =
            DependencyProperty.Register("WebSessionNameErrors", typeof(string), typeof(OpenWebSessionView),
                new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty SelectedBrowserProperty =
            DependencyProperty.Register("SelectedBrowser", typeof(BrowserType), typeof(OpenWebSessionView),
                new FrameworkPropertyMetadata(BrowserType.ChromeNet));

        /// <summary>
        /// Registered as object, so the typed getter depends on the as cast and returns null for a
        /// value of any other type.
        /// </summary>
        private static readonly DependencyProperty BrowserListProperty =
            DependencyProperty.Register("BrowserList", typeof(object), typeof(OpenWebSessionView),
                new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(OpenWebSessionView),
                new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty UrlPropertyErrorsProperty =
            DependencyProperty.Register("UrlPropertyErrors", typeof (string), typeof (OpenWebSessionView),
                new FrameworkPropertyMetadata(null));

        public string WebSessionName
        {
            get => GetValue(WebSessionNameProperty) as string;
            set => SetValue(WebSessionNameProperty, value);
        }

        public string WebSessionNameErrors
        {
            get => GetValue(WebSessionNameErrorsProperty) as string;
            set => SetValue(WebSessionNameErrorsProperty, value);
        }

        public BrowserType SelectedBrowser
        {
            get => (BrowserType)GetValue(SelectedBrowserProperty);
            set => SetValue(SelectedBrowserProperty, value);
        }

        public ObservableCollection<KeyValuePair<BrowserType, string>> BrowserList
        {
            get => GetValue(BrowserListProperty) as ObservableCollection<KeyValuePair<BrowserType, string>>;
            private set => SetValue(BrowserListProperty, value);
        }

        public string Url
        {
            get => GetValue(UrlProperty) as string;
            set => SetValue(UrlProperty, value);
        }

        public string UrlPropertyErrors
        {
            get => GetValue(UrlPropertyErrorsProperty) as string;
            set => SetValue(UrlPropertyErrorsProperty, value);
        }

        private void SaveAndOpen_OnClick(object sender, RoutedEventArgs e)
        {
            if (!Validate())
            {
                return;
            }

            // The host must have set ParentWindow and shown it with ShowDialog, otherwise setting
            // DialogResult throws InvalidOperationException.
            ParentWindow.DialogResult = true;
            ParentWindow.Close();
        }

        private bool Validate()
        {
            // Both checks always run, so every empty field gets its message at once; a null
            // message clears one left from an earlier attempt.
            var isSessionNameInvalid = string.IsNullOrWhiteSpace(WebSessionName);
            WebSessionNameErrors = isSessionNameInvalid ? RecorderResources.R.SpecifyName : null;

            var isUrlInvalid = string.IsNullOrWhiteSpace(Url);
            UrlPropertyErrors = isUrlInvalid ? RecorderResources.R.SpecifyUrl : null;
            
            return !isSessionNameInvalid && !isUrlInvalid;
        }

        private void PresentationBase_Loaded(object sender, RoutedEventArgs e)
        {
            txtUrl.Focus();
        }
    }
}
