/*
 * Backs the editor for a step that releases held keys, using ReleaseKeyBinder and its release
 * flags. LoadStep reads the first original step into the multi-select key checks and registers its
 * binder in m_IncomingBinders. BuildInputTags then reuses that binder and param for an edit, or
 * builds new ones for runtime markup or a new step. Validate requires at least one checked key.
 * The name held in each item's ItemValue is the boolean in the step param that links a check to
 * the saved step.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Activities.Input;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Controls;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Keyboard
{
    /// <summary>
    /// The view model for the 'Release Keys' activity.
    /// </summary>
    public class ReleaseKeysViewModel : StepContentViewModelBase
    {
        #region Instance Members

        /// <summary>
        /// The keys that we can release.
        /// </summary>
        private ObservableCollection<MultiSelectComboBoxItem> _Keys;

        /// <summary>
        /// Whether or not no key is spedified.
        /// </summary>
        bool m_NoKeySelected = false;

        #endregion Instance Members

        #region Constructor

        /// <summary>
        /// Default contructor.
        /// </summary>
        public ReleaseKeysViewModel(
            IRecorderPluginCoordinator pluginCoordinator,
            GalaSoft.MvvmLight.Messaging.IMessenger messenger,
            BelveNex.Utilities.v11.IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
            // The key list comes from the same MultiSelectUtility call that the hold-key view
            // model uses.
            this.Keys = MultiSelectUtility.GetHoldReleaseKeys();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The keys that we can release.
        /// </summary>
        public ObservableCollection<MultiSelectComboBoxItem> Keys
        {
            get { return this._Keys; }
            set
            {
                this._Keys = value;
                this.RaisePropertyChanged("Keys", true);
            }
        }

        /// <summary>
        /// Gets or sets whether or not no key is selected.
        /// </summary>
        public bool NoKeySelected
        {
            get { return this.m_NoKeySelected; }
            set
            {
                this.m_NoKeySelected = value;
                this.RaisePropertyChanged("NoKeySelected", false);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the input tags.
        /// </summary>
        /// <returns></returns>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            // The result always carries exactly one param and binder pair.
            var taskSteps = new List<(AmlParam, IDataBinder)>();

            var activityInfo = this.PluginCoordinator.ReleaseKeyActivityInfo;
            var context = new ContextStub { Info = activityInfo };

            var stepParam = activityInfo.CreateParam();

            // Null unless LoadStep registered a ReleaseKeyBinder for the step being edited.
            var sendKeystrokesBinder = this.m_IncomingBinders.Keys.FirstOrDefault(b => b is ReleaseKeyBinder) as ReleaseKeyBinder;

            // For runtime markup a new binder and a new param are used even when a loaded one
            // exists, so the stored param is left alone on that path.
            if (isRuntimeAml || sendKeystrokesBinder == null)
            {
                sendKeystrokesBinder = (ReleaseKeyBinder)this.CreateBinder(activityInfo);
            }
            else
            {
                // Editing reuses the loaded param so its other attributes survive; only the key
                // flags are rewritten.
                stepParam = this.m_IncomingBinders[sendKeystrokesBinder].StepParam;

                // Key names and the binder's release flags are cleared first, so a key unchecked
                // after loading is not carried into Save.
                foreach (var key in Keys)
                    stepParam.Unset(key.ItemValue.ToString());

                // Unset the releasing key flags.
                sendKeystrokesBinder.ReleaseAlt = false;
                sendKeystrokesBinder.ReleaseAltGr = false;
                sendKeystrokesBinder.ReleaseCtrl = false;
                sendKeystrokesBinder.ReleaseShift = false;
                sendKeystrokesBinder.ReleaseWinKey = false;
            }

            // Each key is written as an explicit boolean; for example, Alt and Shift checked gives
            // true for those two names and false for every other.
            foreach (var key in Keys)
                stepParam.Set(key.ItemValue.ToString(), key.IsSelected);

            // The context handed to Save carries the release-key activity as its Info.
            sendKeystrokesBinder.Save(stepParam, context);

            taskSteps.Add((stepParam, sendKeystrokesBinder));

            return taskSteps;
        }

        /// <summary>
        /// Loads a step.
        /// </summary>
        /// <param name="pluginCoordinator"></param>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // Guarded, so a view model with no original steps keeps the keys' default checks.
            if (this.m_OriginalSteps.Count > 0)
            {
                var context = new ContextStub();

                // Reads only the first original step.
                var aml = this.m_OriginalSteps.First().Aml.CreateParam();
                var info = pluginCoordinator.GetActivityInfo(aml);

                context.Info = info;

                var binder = this.CreateBinder(info);

                // Other binder types register nothing, and a later BuildInputTags treats the step
                // as new.
                if (binder is ReleaseKeyBinder)
                {
                    var sb = (ReleaseKeyBinder)binder;

                    aml.Activity = info;
                    aml.ApplyActivityConstraints();

                    // After Load, the entry is registered and each key's check is read back from
                    // the param boolean that its ItemValue names.
                    sb.Load(aml, context);

                    // Enabled is stored as the opposite of IsDisabled, so a disabled step is
                    // registered with Enabled false.
                    this.m_IncomingBinders.Add(sb, new TaskStepInfoConstruct
                    {
                        StepParam = aml,
                        VersionID = this.m_OriginalSteps.First().VersionId,
                        Enabled = !this.m_OriginalSteps.First().IsDisabled
                    });

                    // Reset the releasing key flags.
                    foreach (var key in this.Keys)
                        key.IsSelected = aml.GetBoolean(key.ItemValue.ToString());
                }
            }
        }

        /// <summary>
        /// Gets whether or not the view model is valid.
        /// </summary>
        /// <returns></returns>
        internal override bool Validate()
        {
            // Resetting the flag and clearing the errors first means each call reports only the
            // current selection.
            NoKeySelected = false;

            this.ValidationErrors.Clear();

            // Check whether or not one key is selected.
            var count = Keys.Where(item => item.IsSelected).Count();

            // No keys is selected.
            if (count == 0)
            {
                NoKeySelected = true;

                this.ValidationErrors.Add(Resources.Recorder.Recorder.R.NoKeySpecify);
            }

            // True when any key is checked; with none checked it returns false after adding the
            // NoKeySpecify message.
            return !NoKeySelected;
        }

        #endregion Methods
    }
}
