/*
 * Welcome dialog content that moves through pages by incrementing PageIndex. Skipping or opting
 * out closes the hosting window with a true dialog result. Only opting out sets DontShowAgain,
 * which the caller can read after the dialog closes.
 */
using System.Windows;

namespace BelveNex.Recorder.Core.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml
    /// </summary>
    public partial class WelcomeView : PresentationBase
    {
        #region Dependency Properties
        private static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int), typeof(WelcomeView), new FrameworkPropertyMetadata(0));
        #endregion

        public WelcomeView()
        {
            InitializeComponent();
            // Starts at 1 rather than the metadata default of 0; there is no upper bound, because
            // each click of the next button just adds one.
            PageIndex = 1;
            DontShowAgain = false;
        }

        public bool DontShowAgain { get; set; }
        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }
        public void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            PageIndex++;
        }

        public void SkipThis_Click(object sender, RoutedEventArgs e)
        {
            this.ParentWindow.DialogResult = true;
            this.ParentWindow.Close();
        }

        public void DontShowAgain_Click(object sender, RoutedEventArgs e)
        {
            DontShowAgain = true;
            this.ParentWindow.DialogResult = true;
            this.ParentWindow.Close();
        }
    }
}
