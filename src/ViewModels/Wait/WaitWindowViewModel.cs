/*
 * Edits a wait-for-window step whose only setting is the window title, chosen from a dropdown of
 * currently open windows. The list is filled from WindowsEnumerator when the view model is created
 * and refilled each time the dropdown opens. LoadStep reads the first original step into
 * m_IncomingBinders and WindowTitle. BuildInputTags writes WindowTitle back through that binder or
 * a new one, and Validate rejects a blank title.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Window;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using R = BelveNex.Resources.Recorder.Recorder.R;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace BelveNex.Recorder.Core.ViewModels.Wait
{
    public class WaitWindowViewModel : StepContentViewModelBase
    {
        public WaitWindowViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {

        }

        private bool m_IsWindowTitleInvalid = false;

        /// <summary>
        /// Enumerated once at construction, so the list reflects the windows open at that moment
        /// until the dropdown is first opened.
        /// </summary>
        private ObservableCollection<string> m_availableWindows = new ObservableCollection<string>(WindowsEnumerator.AvailableWindows());
        public ObservableCollection<string> AvailableWindows
        {
            get
            {
                return m_availableWindows;
            }
            private set
            {
                m_availableWindows = value;
                RaisePropertyChanged(nameof(AvailableWindows));
            }
        }

        private string _windowTitle;
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                _windowTitle = value;
                RaisePropertyChanged(nameof(WindowTitle), true);
            }
        }

        public bool IsWindowTitleInvalid
        {
            get
            {
                return m_IsWindowTitleInvalid;
            }
            set
            {
                m_IsWindowTitleInvalid = value;
                RaisePropertyChanged(nameof(IsWindowTitleInvalid));
            }
        }

        private RelayCommand<WaitWindowViewModel> m_dropDownOpenedCommand;
        public ICommand DropDownOpenedCommand
            => m_dropDownOpenedCommand ?? (m_dropDownOpenedCommand = new RelayCommand<WaitWindowViewModel>(DropDownOpenedCommandExecuted, DropDownOpenedCommandCanExecute));
        private bool DropDownOpenedCommandCanExecute(WaitWindowViewModel parameter)
        {
            return true;
        }
        private void DropDownOpenedCommandExecuted(WaitWindowViewModel parameter)
        {
            // The title is saved and reassigned around Clear, so a selection binding reset by
            // emptying the list does not lose the chosen title. The same collection instance is
            // refilled, so the view keeps its binding.
            var windowTitle = WindowTitle;
            AvailableWindows.Clear();
            WindowTitle = windowTitle;
            var windows = WindowsEnumerator.AvailableWindows();
            foreach (var window in windows)
                AvailableWindows.Add(window);
        }

        /// <summary>
        /// Preselects the first open window only when no title was set or loaded; with no window
        /// listed the title stays empty.
        /// </summary>
        public void InitDropdown()
        {
            if (string.IsNullOrEmpty(WindowTitle))
                WindowTitle = AvailableWindows.FirstOrDefault();
        }

        #region overrides

        /// <summary>
        /// Implements the abstract BuildInputTags() defined in the base class, StepContentViewModelBase
        /// </summary>
        /// <param name="isRuntimeAml"></param>
        internal override IEnumerable<(AmlParam, IDataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var list = new List<(AmlParam, IDataBinder)>();

            var info = PluginCoordinator.WaitForWindowActivityInfo;
            var ctx = new ContextStub { Info = info };
            var param = BelveNex.Plugins.AmPluginComponent.CreateParam(info);

            // check to see if the step already exists.  We don't want to create a new one if it does.  
            var binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamWaitBinder) as BamWaitBinder;
            if (isRuntimeAml || binder == null)
            {
                binder = (BamWaitBinder)CreateBinder(info);
            }
            else
            {
                param = m_IncomingBinders[binder].StepParam;
            }

            binder.WindowTitle = WindowTitle;
            // Unlike the focus binder in MoveMouseViewModel, the title filter is always on here;
            // Validate is what rejects blank titles.
            binder.IsFilteredByWindowTitle = true;
            binder.Save(param, ctx);

            list.Add((param, binder));
            return list;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                #region Wait for Window

                // parse the wait for window

                var ctx = new ContextStub();

                var param = BelveNex.Plugins.AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);

                var info = pluginCoordinator.GetActivityInfo(param);
                ctx.Info = info;

                // Only the first original step is read. If it is not a wait binder, nothing is
                // stored, WindowTitle keeps its value and BuildInputTags later creates a fresh
                // binder.
                var binder = CreateBinder(info) as BamWaitBinder;

                if (binder != null)
                {
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    binder.Load(param, ctx);
                    m_IncomingBinders.Add(binder, new TaskStepInfoConstruct() { StepParam = param, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });
                    WindowTitle = binder.WindowTitle;
                }
                #endregion
            }
        }

        internal override bool Validate()
        {
            IsWindowTitleInvalid = false;

            // Cleared first so repeated calls do not accumulate messages.
            ValidationErrors.Clear();

            // Whitespace-only titles fail too: "  " sets IsWindowTitleInvalid, adds the
            // SpecifyWindow message and makes the method return false.
            IsWindowTitleInvalid = string.IsNullOrWhiteSpace(WindowTitle);
            if (IsWindowTitleInvalid)
            {
                ValidationErrors.Add(R.SpecifyWindow);
            }
            return !IsWindowTitleInvalid;
        }

        #endregion
    }
}
