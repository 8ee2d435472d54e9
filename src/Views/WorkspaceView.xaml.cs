using System.Windows.Controls;
using BelveNex.Recorder.Core.ViewModels;
using CommonServiceLocator;

namespace BelveNex.Recorder.Core.Views
{
    /// <summary>
    /// Interaction logic for WorkspaceView.xaml
    /// </summary>
    public partial class WorkspaceView : UserControl
    {
        public WorkspaceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Get the binded view model
        /// </summary>
        public WorkspaceViewModel Binder
        {
            get
            {
                // When no WorkspaceViewModel is bound, one is fetched from the service locator and
                // stored as DataContext, replacing any other DataContext. Later reads then return
                // the same instance.
                WorkspaceViewModel workspaceViewModel = (DataContext as WorkspaceViewModel);
                if (workspaceViewModel == null)
                {
                    workspaceViewModel = ServiceLocator.Current.GetInstance<WorkspaceViewModel>();
                    this.DataContext = workspaceViewModel;
                }
                return workspaceViewModel;
            }
        }

        /// <summary>
        /// Set the minimum window size as the viewmodel loads.
        /// </summary>
        private void workspace_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // DesiredSize is measured by load time, so the view cannot shrink narrower than the
            // top panel's content.
            this.MinWidth = topPanel.DesiredSize.Width;
        }
    }
}
