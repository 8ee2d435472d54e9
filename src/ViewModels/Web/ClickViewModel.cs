/*
 * Converts a web click step into a trigger binder and back again. LoadStep reads the stored steps.
 * When there are two or more, it skips the first and takes the click from the next one, loads its
 * trigger binder and records it in m_IncomingBinders with its step parameter, version and enabled
 * flag. It then maps the binder's click mode and button onto SelectedClickType and SelectedButton.
 * BuildInputTags works in the other direction: it reuses that binder and parameter unless runtime
 * output is requested or nothing was loaded, fills the binder from the document view model and the
 * two selections, saves it, and appends it after the starting session tags.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web
{
    using BelveNex.Plugins;
    using BelveNex.Plugins.Dissection;
    using BrowserSelenium = BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
    using BelveNex.Recorder.Core;
    using BelveNex.Recorder.Core.Constructs;
    using BelveNex.Recorder.Core.GUIContext;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Utilities.v11;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///     ViewModel - Web - Click
    /// </summary>
    public class ClickViewModel : WebSessionContentViewModel
    {
        #region Fields

        /// <summary>
        /// Fills the trigger binder with the page element data in BuildInputTags; the constructor
        /// guarantees it is not null.
        /// </summary>
        private readonly WebDocumentViewModel m_WebDocumentViewModel;

        /// <summary>
        /// Starts at the enum's default (zero) value. LoadStep replaces it only when the loaded
        /// button is Left or Right.
        /// </summary>
        private MouseButtonClicked m_SelectedButton;

        /// <summary>
        /// New steps default to a single click. LoadStep replaces this only for the four click
        /// actions it maps.
        /// </summary>
        private MouseWebClickType m_SelectedClickType = MouseWebClickType.SingleClick;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClickViewModel" /> class.
        /// </summary>
        /// <param name="webDocumentViewModel">The wed document view model.</param>
        /// <param name="webSelector">The wed context view model.</param>
        /// <param name="pluginCoordinator">The plugin coordinator.</param>
        /// <param name="messenger">The messenger.</param>
        public ClickViewModel(
            WebDocumentViewModel webDocumentViewModel,
            IWebSelector webSelector,
            IRecorderPluginCoordinator pluginCoordinator,
            IMessenger messenger,
            IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
            // BuildInputTags dereferences this field unconditionally, so a missing view model
            // fails here at construction rather than later during a build.
            this.m_WebDocumentViewModel = webDocumentViewModel ?? throw new ArgumentNullException(nameof(webDocumentViewModel));
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     Gets or sets the type of the selected click.
        /// </summary>
        /// <value>
        ///     The type of the selected click.
        /// </value>
        public MouseWebClickType SelectedClickType
        {
            get => this.m_SelectedClickType;

            set
            {
                this.m_SelectedClickType = value;
                // Raised on every set, so values that LoadStep assigns reach bindings the same way
                // user edits do.
                this.RaisePropertyChanged(nameof(this.SelectedClickType));
            }
        }

        /// <summary>
        ///     Gets or sets the selected button.
        /// </summary>
        /// <value>
        ///     The selected button.
        /// </value>
        public MouseButtonClicked SelectedButton
        {
            get => this.m_SelectedButton;

            set
            {
                this.m_SelectedButton = value;
                this.RaisePropertyChanged(nameof(this.SelectedButton));
            }
        }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Clears any messages left from an earlier validation so none linger, then always reports
        /// success.
        /// </summary>
        internal override bool Validate()
        {
            // No validation required here
            this.ValidationErrors.Clear();
            return true;
        }

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            // Materialized into a list so the click tuple can be appended after whatever session
            // tags it yields.
            var constructs = this.GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = this.PluginCoordinator.WebClickActivityInfo;
            var context = new ContextStub { Info = info };
            var param = info.CreateParam();

            // Non-null only when LoadStep recorded a trigger binder. The type filter in the
            // predicate means the cast cannot fail.
            var binder = (BrowserSelenium.TriggerBinder)this.m_IncomingBinders.Keys.FirstOrDefault(b => b is BrowserSelenium.TriggerBinder);

            // Runtime output and new steps pair a fresh binder with the fresh param. Otherwise the
            // loaded binder is saved back into the parameter recorded when the step was loaded.
            if (isRuntimeAml || binder == null)
            {
                binder = (BrowserSelenium.TriggerBinder)this.CreateBinder(info);
            }
            else
            {
                param = this.m_IncomingBinders[binder].StepParam;
            }

            // Runs before the assignments below, so any of these settings that it also sets are
            // overwritten by the view model's choices.
            this.m_WebDocumentViewModel.BrowserBinderObject.PopulateBinderForAMLCreation(binder);

            // Maps the UI choice to the binder action: SingleClick to Click, DoubleClick to
            // DoubleClick, HoldButton to Down, ReleaseButton to Up. Any other value leaves the
            // binder's mode unchanged. LoadStep applies the reverse mapping.
            switch (this.SelectedClickType)
            {
                case MouseWebClickType.SingleClick:
                    binder.ClickActionMode = ClickAction.Click;
                    break;

                case MouseWebClickType.DoubleClick:
                    binder.ClickActionMode = ClickAction.DoubleClick;
                    break;

                case MouseWebClickType.HoldButton:
                    binder.ClickActionMode = ClickAction.Down;
                    break;

                case MouseWebClickType.ReleaseButton:
                    binder.ClickActionMode = ClickAction.Up;
                    break;
            }

            // Only Left and Right are mapped. Any other value leaves the binder's current button
            // in place.
            switch (this.SelectedButton)
            {
                case MouseButtonClicked.LeftButton:
                    binder.BtnToClickMode = BtnToClick.Left;
                    break;

                case MouseButtonClicked.RightButton:
                    binder.BtnToClickMode = BtnToClick.Right;
                    break;
            }

            binder.SessionName = this.WebSessionName;
            // Set on every build, whether the binder is new or was reused.
            binder.WaitForInput = true;

            // Called last so every assignment above is in place when the binder is saved into
            // param.
            binder.Save(param, context);
            constructs.Add((param, binder));

            return constructs;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // With no stored steps, nothing is loaded and the session is not registered with the
            // selector.
            if (this.m_OriginalSteps.Count > 0)
            {
                ContextStub context = new ContextStub();
                int currentStep = 0;

                // Get the open session Binder
                if (this.m_OriginalSteps.Count > 1)
                {
                    // When more than one step is stored, the first is only turned into a binder
                    // that is then discarded, and the click is read from the next index. Example:
                    // two steps give currentStep 1; a single step gives 0.
                    AmlParam openParam = this.m_OriginalSteps[currentStep].Aml.CreateParam();
                    ActivityInfo openInfo = pluginCoordinator.GetActivityInfo(openParam);
                    context.Info = openInfo;
                    IDataBinder openBinder = this.CreateBinder(openInfo);

                    currentStep++;
                }

                // Steps after the click index are never read.
                AmlParam clickParam = this.m_OriginalSteps[currentStep].Aml.CreateParam();
                ActivityInfo clickInfo = pluginCoordinator.GetActivityInfo(clickParam);
                context.Info = clickInfo;
                IDataBinder clickBinder = this.CreateBinder(clickInfo);

                // If the activity does not yield a trigger binder, nothing is recorded and the
                // selections keep their previous values, but the session is still registered
                // below.
                if (clickBinder is BrowserSelenium.TriggerBinder triggerBinder)
                {
                    // The param is given its activity and constraints before Load reads from it.
                    clickParam.Activity = clickInfo;
                    clickParam.ApplyActivityConstraints();
                    triggerBinder.Load(clickParam, context);

                    // Keyed by the binder instance, so BuildInputTags can find it by type and
                    // reuse its StepParam. Enabled is the inverse of the step's disabled flag.
                    this.m_IncomingBinders.Add(
                        triggerBinder,
                        new TaskStepInfoConstruct
                        {
                            StepParam = clickParam,
                            VersionID = this.m_OriginalSteps[currentStep].VersionId,
                            Enabled = !this.m_OriginalSteps[currentStep].IsDisabled
                        });

                    this.WebSessionName = triggerBinder.SessionName;
                    // Reverses the mapping in BuildInputTags, so a loaded step comes back with the
                    // same selection. Unmapped actions keep the current SelectedClickType.
                    switch (triggerBinder.ClickActionMode)
                    {
                        case ClickAction.Click:
                            this.SelectedClickType = MouseWebClickType.SingleClick;
                            break;

                        case ClickAction.DoubleClick:
                            this.SelectedClickType = MouseWebClickType.DoubleClick;
                            break;

                        case ClickAction.Down:
                            this.SelectedClickType = MouseWebClickType.HoldButton;
                            break;

                        case ClickAction.Up:
                            this.SelectedClickType = MouseWebClickType.ReleaseButton;
                            break;
                    }

                    // Unmapped buttons keep the current SelectedButton.
                    switch (triggerBinder.BtnToClickMode)
                    {
                        case BtnToClick.Left:
                            this.SelectedButton = MouseButtonClicked.LeftButton;
                            break;

                        case BtnToClick.Right:
                            this.SelectedButton = MouseButtonClicked.RightButton;
                            break;
                    }
                }

                // Reached whenever at least one step exists, even if the click step did not yield
                // a trigger binder.
                this.WebSelector.AddSession(this);
            }
        }

        #endregion Methods
    }
}
