/*
 * Holds a mouse-position step and decides whether its coordinates are screen or window-relative.
 * One constructor starts from a live capture (mouse point, window and window-relative point), and
 * the other starts from saved AML and its task steps. Both fill the coordinate and window fields
 * and then set SelectedMousePositioning. That setter builds a fresh MoveMouseViewModel from the
 * fields for the chosen mode and makes it ContentContext, so the fields have to be set before it
 * runs. MousePositioningOptions lists the modes the view offers.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Plugins.Dissection.Binders.Window;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using R = BelveNex.Resources.Recorder.Recorder.R;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Position
{
    public class PositionViewModel : StepViewModelBase
    {
        public PositionViewModel(int mouseX, int mouseY, IWindow window,
            int windowX, int windowY, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            _helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            MouseX = mouseX.ToString();
            MouseY = mouseY.ToString();

            WindowX = windowX.ToString();
            WindowY = windowY.ToString();

            m_MousePositioningOptions.Clear();
            m_MousePositioningOptions.Add(new KeyValuePair<MousePositioning, string>(MousePositioning.Screen, R.MousePositioningScreen));

            if (window != null)
            {
                // The title is stored with % doubled, while the Window option label below is built
                // from the raw title.
                WindowTitle = (window.Title ?? string.Empty).Replace("%", "%%");

                // Fallback chain for identifying the window: class is kept only when the title is
                // empty, and the handle only when both are empty, so at most one of the three ends
                // up non-empty.
                if (string.IsNullOrEmpty(WindowTitle))
                {
                    WindowClass = window.Class;
                    if (string.IsNullOrEmpty(WindowClass))
                    {
                        WindowHandle = window.Handle.ToString();
                    }
                }

                m_MousePositioningOptions.Add(new KeyValuePair<MousePositioning, string>(MousePositioning.Window, string.Format(R.MousePositioningWindowFormat, window.Title)));
                // The mode is set last because the setter copies WindowTitle, WindowClass,
                // WindowHandle and the coordinates into the new MoveMouseViewModel.
                SelectedMousePositioning = MousePositioning.Window;
            }
            else
            {
                SelectedMousePositioning = MousePositioning.Screen;
            }

            // Only an empty label is replaced, with the lower-cased resource text.
            if (string.IsNullOrEmpty(StepLabel))
            {
                StepLabel = R.WorkspacePosition.ToLower();
            }
        }

        /// <summary>
        /// Rebuilds from a saved step: aml is the first step and taskSteps the whole group, which
        /// is passed to ContentContext.ImportTaskSteps at the end.
        /// </summary>
        public PositionViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            _helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            m_MousePositioningOptions.Clear();
            var info = PluginCoordinator.GetActivityInfo(aml);
            // The attribute's BinderType tells a focus step from a move step. The first step has
            // to be one of the two, because mBinder is dereferenced unconditionally below.
            var activityAttribute = (ActivityAttribute)info.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();
            #region Mouse Position
            MousePositioning mousePositioning = MousePositioning.Screen;
            MoveMouseBinder mBinder = null;

            if (activityAttribute.BinderType == typeof(FocusBinder))
            {
                var fBinder = (FocusBinder)Activator.CreateInstance(activityAttribute.BinderType);
                var ctx = new ContextStub { Info = info };
                fBinder.Load(aml, ctx);
                m_MousePositioningOptions.Add(new KeyValuePair<MousePositioning, string>(MousePositioning.Window, string.Format(R.MousePositioningWindowFormat, fBinder.WindowTitle)));

                WindowTitle = fBinder.WindowTitle;
                WindowClass = fBinder.WindowClass;
                WindowHandle = fBinder.WindowHandle;

                // After a focus step the move step is read from taskSteps[1], so the group needs
                // at least two steps.
                aml = AmPluginComponent.CreateParam(taskSteps[1].Aml);
                info = pluginCoordinator.GetActivityInfo(aml);
                ctx.Info = info;

                activityAttribute = (ActivityAttribute)info.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();

                mBinder = (MoveMouseBinder)Activator.CreateInstance(activityAttribute.BinderType);
                mBinder.Load(aml, ctx);
            }
            else if (activityAttribute.BinderType == typeof(MoveMouseBinder))
            {
                mBinder = (MoveMouseBinder)Activator.CreateInstance(activityAttribute.BinderType);
                var ctx = new ContextStub { Info = info };
                mBinder.Load(aml, ctx);
            }

            mousePositioning = mBinder.MousePositioning;

            WindowX = mBinder.X;
            WindowY = mBinder.Y;

            // Window keeps the window-relative pair already copied above. Screen, or any other
            // value, moves the pair into MouseX and MouseY and reduces the options to Screen
            // alone, dropping a Window option added from a focus step.
            switch (mousePositioning)
            {
                case MousePositioning.Window:
                    WindowX = mBinder.X;
                    WindowY = mBinder.Y;
                    break;
                case MousePositioning.Screen:
                default:
                    MouseX = mBinder.X;
                    MouseY = mBinder.Y;

                    m_MousePositioningOptions.Clear();
                    m_MousePositioningOptions.Add(new KeyValuePair<MousePositioning, string>(MousePositioning.Screen, R.MousePositioningScreen));
                    break;
            }
            // The setter builds the MoveMouseViewModel from the fields just filled.
            SelectedMousePositioning = mousePositioning;
            #endregion
            // Runs after the setter because the setter replaces ContentContext; importing earlier
            // would feed the steps to a view model that is then discarded.
            ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
        }

        private string MouseX { get; set; }
        private string MouseY { get; set; }
        private string WindowX { get; set; }
        private string WindowY { get; set; }
        private string WindowTitle { get; set; }
        private string WindowClass { get; set; }
        private string WindowHandle { get; set; }

        private readonly IHelpManager _helpManager;
        private readonly ObservableCollection<KeyValuePair<MousePositioning, string>> m_MousePositioningOptions = new ObservableCollection<KeyValuePair<MousePositioning, string>>();
        public ObservableCollection<KeyValuePair<MousePositioning, string>> MousePositioningOptions
        {
            get
            {
                return m_MousePositioningOptions;
            }
        }

        private MousePositioning m_SelectedMousePositioning = MousePositioning.Screen;
        public MousePositioning SelectedMousePositioning
        {
            get
            {
                return m_SelectedMousePositioning;
            }
            set
            {
                // Every assignment, even of the same value, creates a new MoveMouseViewModel, so
                // click settings on the previous content are lost.
                m_SelectedMousePositioning = value;
                MoveMouseViewModel mm = null;
                switch (m_SelectedMousePositioning)
                {
                    case MousePositioning.Window:
                        mm = new MoveMouseViewModel(SelectedMousePositioning, WindowX, WindowY, PluginCoordinator, MessengerInstance, _helpManager);
                        break;
                    case MousePositioning.Screen:
                    default:
                        mm = new MoveMouseViewModel(SelectedMousePositioning, MouseX, MouseY, PluginCoordinator, MessengerInstance, _helpManager);
                        break;
                }
                mm.WindowTitle = WindowTitle;
                mm.WindowClass = WindowClass;
                mm.WindowHandle = WindowHandle;

                ContentContext = mm;
                RaisePropertyChanged(nameof(SelectedMousePositioning), true);
                // MouseCoordinates depends on the selection, so its change is raised here too.
                RaisePropertyChanged(nameof(MouseCoordinates), true);
            }
        }

        public string MouseCoordinates
        {
            get
            {
                // Example: Screen with MouseX "640" and MouseY "480" gives "640, 480"; unlisted
                // modes fall back to the screen pair.
                switch (SelectedMousePositioning)
                {
                    case MousePositioning.Screen:
                        return string.Format("{0}, {1}", MouseX, MouseY);
                    case MousePositioning.Window:
                        return string.Format("{0}, {1}", WindowX, WindowY);
                    default:
                        return string.Format("{0}, {1}", MouseX, MouseY);
                }
            }
        }
    }
}
