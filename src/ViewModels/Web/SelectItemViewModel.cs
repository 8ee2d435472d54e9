using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    /// <summary>
    /// View model for defining the select list item settings for the in-built browser.
    /// </summary>
    public class SelectItemViewModel : WebDocumentContentViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Initialize an instance of <see cref="SelectItemViewModel"/>
        /// </summary>
        /// <param name="webDocumentViewModel"><see cref="WebDocumentViewModel"/> handling select list item action.</param>
        /// <param name="webSelector"><see cref="IWebSelector"/> view that hosts this content viewmodel.</param>
        /// <param name="pluginCoordinator"><see cref="IRecorderPluginCoordinator"/> instance.</param>
        /// <param name="messenger"><see cref="IMessenger"/> instance.</param>
        /// <param name="helpManager"><see cref="IHelpManager"/> instance.</param>
        public SelectItemViewModel(WebDocumentViewModel webDocumentViewModel, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webDocumentViewModel, webSelector, pluginCoordinator, messenger, helpManager) { }
        #endregion

        #region Properties

        /// <summary>
        /// Text matching is the default mode, and it is paired with First as the default text
        /// match.
        /// </summary>
        private SelectListItemSelectionMode m_SelectListItemSelectionMode = SelectListItemSelectionMode.WithText;
        /// <summary>
        /// Gets or sets the <see cref="SelectListItemSelectionMode"/>.
        /// </summary>
        public SelectListItemSelectionMode SelectListItemSelectionMode
        {
            get { return m_SelectListItemSelectionMode; }
            set
            {
                m_SelectListItemSelectionMode = value;
                RaisePropertyChanged(nameof(SelectListItemSelectionMode), true);
            }
        }

        private string m_Text = string.Empty;
        /// <summary>
        /// Gets or sets the text corresponding to the option to select.
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                RaisePropertyChanged(nameof(Text), true);
            }
        }

        private bool m_IsTextInvalid = false;
        /// <summary>
        /// Gets or sets whether the <see cref="Text"/> is invalid.
        /// </summary>
        public bool IsTextInvalid
        {
            get { return m_IsTextInvalid; }
            set
            {
                m_IsTextInvalid = value;
                RaisePropertyChanged(nameof(IsTextInvalid));
            }
        }

        private SelectListItemWithTextSelectionMode m_SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.First;
        /// <summary>
        /// Gets or sets the <see cref="SelectListItemWithTextSelectionMode"/>.
        /// </summary>
        public SelectListItemWithTextSelectionMode SelectListItemWithTextSelectionMode
        {
            get { return m_SelectListItemWithTextSelectionMode; }
            set
            {
                m_SelectListItemWithTextSelectionMode = value;
                RaisePropertyChanged(nameof(SelectListItemWithTextSelectionMode), true);
            }
        }

        /// <summary>
        /// The index is kept as a string and checked only for emptiness, so any non-empty text
        /// passes validation and is passed through as ActionParam.
        /// </summary>
        private string m_Index;
        /// <summary>
        /// Gets or sets the index corresponding to the option to select.
        /// </summary>
        public string Index
        {
            get { return m_Index; }
            set
            {
                m_Index = value;
                RaisePropertyChanged(nameof(Index), true);
            }
        }

        private bool m_IsIndexInvalid = false;
        /// <summary>
        /// Gets or sets whether the <see cref="Index"/> is invalid.
        /// </summary>
        public bool IsIndexInvalid
        {
            get { return m_IsIndexInvalid; }
            set
            {
                m_IsIndexInvalid = value;
                RaisePropertyChanged(nameof(IsIndexInvalid));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates selections made in the <see cref="WebDocumentContentViewModelBase"/> and lists errors, if any.
        /// </summary>
        /// <returns>True is everything is valid; false otherwise.</returns>
        internal override bool Validate()
        {
            // Both flags are reset first because only the flag for the active mode is
            // re-evaluated; otherwise a stale flag from another mode would fail validation.
            IsTextInvalid = false;
            IsIndexInvalid = false;

            ValidationErrors.Clear();

            if (this.SelectListItemSelectionMode == SelectListItemSelectionMode.WithText)
            {
                // Unlike the dataset name, whitespace-only text is accepted here, because only
                // null or empty is rejected.
                IsTextInvalid = string.IsNullOrEmpty(Text);
                if (IsTextInvalid)
                    ValidationErrors.Add(BelveNex.Resources.Recorder.Recorder.R.SpecifyValue);
            }
            else if (this.SelectListItemSelectionMode == SelectListItemSelectionMode.AtIndex)
            {
                // AllItems needs no input, so it always validates as true.
                IsIndexInvalid = string.IsNullOrEmpty(Index);
                if (IsIndexInvalid)
                    ValidationErrors.Add(BelveNex.Resources.Recorder.Recorder.R.SpecifyIndex);
            }

            return !IsTextInvalid && !IsIndexInvalid;
        }

        /// <summary>
        /// Builds the parameters required to perform action execution on a runtime sandbox amp.
        /// </summary>
        /// <returns>Required parameters to perform action execution on a runtime sandbox amp.</returns>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var tags = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = PluginCoordinator.WebSelectItemActivityInfo;
            var context = new ContextStub { Info = info };
            var param = AmPluginComponent.CreateParam(info);

            // Reuses the binder loaded by LoadStep when editing an existing step, so the saved
            // step keeps its original parameter.
            var binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is SelectListItemBinder) as SelectListItemBinder;

            //Create a new binder if we are entering this loop as part of runtime AML creation
            //Or if the incoming binder is null
            if (isRuntimeAml || binder == null)
            {
                // A runtime build always gets a fresh binder and parameter instead of reusing the
                // loaded ones.
                binder = CreateBinder(info) as SelectListItemBinder;
            }
            else
            {
                param = m_IncomingBinders[binder].StepParam;
            }

            m_WebDocumentViewModel.BrowserBinderObject.PopulateBinderForAMLCreation(binder);

            // Each view model mode maps onto one binder selection mode. For example, WithText
            // combined with Last becomes LastWithGivenText.
            switch (SelectListItemSelectionMode)
            {
                case SelectListItemSelectionMode.WithText:
                    binder.ActionParam = Text;
                    switch (SelectListItemWithTextSelectionMode)
                    {
                        case BelveNex.Recorder.Core.SelectListItemWithTextSelectionMode.First:
                            binder.SelectionMode = ListItemSelectionMode.FirstWithGivenText;
                            break;

                        case BelveNex.Recorder.Core.SelectListItemWithTextSelectionMode.Last:
                            binder.SelectionMode = ListItemSelectionMode.LastWithGivenText;
                            break;

                        case BelveNex.Recorder.Core.SelectListItemWithTextSelectionMode.All:
                            binder.SelectionMode = ListItemSelectionMode.AllWithGivenText;
                            break;
                    }

                    break;

                case SelectListItemSelectionMode.AtIndex:
                    // For an index, ActionParam carries the index string, so ActionParam holds
                    // either the text or the index depending on the mode.
                    binder.ActionParam = Index;
                    binder.SelectionMode = ListItemSelectionMode.AtGivenIndex;
                    break;

                // AllItems sets no ActionParam, so on an edited step any earlier text or index
                // stays on the binder as it was loaded.
                case SelectListItemSelectionMode.AllItems:
                    binder.SelectionMode = ListItemSelectionMode.AllItems;
                    break;
            }

            binder.SessionName = WebSessionName;

            // Save runs after the mode, parameter and session are set, so all of them end up in
            // the parameter.
            binder.Save(param, context);
            tags.Add((param, binder));

            return tags;
        }

        /// <summary>
        /// Loads a given select item step.
        /// </summary>
        /// <param name="pluginCoordinator">Instance of <see cref="IRecorderPluginCoordinator"/> to interact with plugins.</param>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                //Create context 
                var context = new ContextStub();

                //Create the parameter
                var param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);

                // Get activity info for parameter.
                var info = pluginCoordinator.GetActivityInfo(param);


                context.Info = info;


                // Create binder.
                var binder = CreateBinder(info);
                if (binder is SelectListItemBinder selectListItemBinder)
                {
                    //Load the binder
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    selectListItemBinder.Load(param, context);
                    m_IncomingBinders.Add(selectListItemBinder, new Constructs.TaskStepInfoConstruct()
                    {
                        StepParam = param,
                        VersionID = m_OriginalSteps[0].VersionId,
                        Enabled = !m_OriginalSteps[0].IsDisabled
                    });
                    WebSessionName = selectListItemBinder.SessionName;
                    // Reverses the mapping used when building. Text, or the index, is restored
                    // from ActionParam according to the saved binder mode.
                    switch (selectListItemBinder.SelectionMode)
                    {
                        case ListItemSelectionMode.FirstWithGivenText:
                        case ListItemSelectionMode.LastWithGivenText:
                        case ListItemSelectionMode.AllWithGivenText:
                            // Text is assigned before the mode is switched, so both are in place
                            // by the time the mode change is broadcast.
                            Text = selectListItemBinder.ActionParam;
                            SelectListItemSelectionMode = SelectListItemSelectionMode.WithText;
                            if (selectListItemBinder.SelectionMode == ListItemSelectionMode.AllWithGivenText)
                                SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.All;
                            else if (selectListItemBinder.SelectionMode == ListItemSelectionMode.FirstWithGivenText)
                                SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.First;
                            else if (selectListItemBinder.SelectionMode == ListItemSelectionMode.LastWithGivenText)
                                SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.Last;
                            break;

                        case ListItemSelectionMode.AtGivenIndex:
                            Index = selectListItemBinder.ActionParam;
                            SelectListItemSelectionMode = SelectListItemSelectionMode.AtIndex;
                            break;

                        case ListItemSelectionMode.AllItems:
                            SelectListItemSelectionMode = SelectListItemSelectionMode.AllItems;
                            break;
                    }
                }
            }

            // Runs whether or not a step was loaded, so new and edited steps both join the
            // selector's session list.
            WebSelector.AddSession(this);
        }
        #endregion
    }
}
