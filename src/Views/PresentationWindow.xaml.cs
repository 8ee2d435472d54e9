using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.ExpressionBuilder;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using RecorderResources = BelveNex.Resources.Recorder.Recorder;

namespace BelveNex.Recorder.Core.Views
{
    /// <summary>
    /// Interaction logic for PresentationWindow.xaml
    /// </summary>
    public partial class PresentationWindow : Window
    {
        private UserControl m_Content = null;


        public PresentationWindow(PresentationBase usercontrol, bool keepTopMost = false)
        {
            InitializeComponent();

            this.Topmost = keepTopMost;
            // With keepTopMost, the window takes focus back whenever it loses it and undoes
            // minimize or maximize, so it stays in front.
            if (keepTopMost)
            {
                this.Deactivated += PresentationWindow_Deactivated;
                this.StateChanged += PresentationWindow_StateChanged;
            }

            // Set before the control is shown so its handlers can set DialogResult and close this
            // window.
            usercontrol.ParentWindow = this;

            this.pnlPresentation.Children.Add(usercontrol);
            m_Content = usercontrol;
        }
                
        public PresentationWindow(ExpressionBuilder.PresentationBase usercontrol)
        {
            InitializeComponent();
            this.Closing += Window_Closing;
            usercontrol.ParentWindow = this;
            this.pnlPresentation.Children.Add(usercontrol);
            m_Content = usercontrol;            
        }

        /// <summary>
        /// Each wheel event moves one line whatever the Delta size. Below zero (wheel toward the
        /// user) scrolls down; zero or above scrolls up.
        /// </summary>
        private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //  Make the panel scroll using the up and down keys on the mouse wheel.
            if (e.Delta < 0)
            {
                this.mainScrollViewer.LineDown();
            }
            else
            {
                this.mainScrollViewer.LineUp();
            }
        }

        /// <summary>
        /// The XAML wires this for every window. Content whose view model is not an
        /// ExpressionBuilderViewModel is left alone.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //  When the workspace is closing, we need to clean up the controls binded ViewModel.
            ((m_Content).DataContext as ExpressionBuilderViewModel)?.CleanUp();
        }

        private void PresentationWindow_StateChanged(object sender, EventArgs e)
        {
            // Going back to Normal undoes both minimize and maximize.
            WindowState = WindowState.Normal; // This keeps the window at normal size regardless of which window button is clicked
            this.Activate();
            Topmost = true;
        }

        private void PresentationWindow_Deactivated(object sender, System.EventArgs e)
        {
            this.Activate();
            Topmost = true;
        }

        /// <summary>
        /// Drags the window with the mouse when the left mouse button is pressed
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the welcome screen can be dragged; other windows ignore the press.
            if (!(sender as PresentationWindow).Title.Equals(RecorderResources.R.RecorderWelcomeScreen))
                return;

            // A press inside a button is left to the button, so DragMove does not swallow its
            // click.
            DependencyObject button = WPFHelper.GetParentDependencyObjectFromVisualTree(e.OriginalSource as DependencyObject, typeof(Button));
            if (button != null)
                return;
            DependencyObject label = WPFHelper.GetParentDependencyObjectFromVisualTree(e.OriginalSource as DependencyObject, typeof(TextBlock));
            if (label != null)
            {
                var txt = label as TextBlock;
                //  ignore mouse down on text block specific texts
                if (txt.Text.Equals(RecorderResources.R.WelcomeMessage6) || txt.Text.Equals(RecorderResources.R.WelcomeMessage15))
                    return;
            }
            // DragMove needs the left button held down and throws InvalidOperationException
            // otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
