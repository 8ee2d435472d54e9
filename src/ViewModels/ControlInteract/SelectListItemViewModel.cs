/*
 * Edits a recorded step that selects items in a list control, stored as one step with one binder.
 * LoadStep reads the binder's SelectionMode and ActionParam into a two-level choice: a top mode
 * (with text, at index, or all items) and, for text, which matching item (first, last or all).
 * BuildInputTags maps that choice back onto the binder and saves it into a new param or the loaded
 * one. Validate checks whichever value the active mode needs. m_IncomingBinders links LoadStep to
 * BuildInputTags so that a loaded step is updated in place unless runtime AML is requested.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class SelectListItemViewModel : ControlInteractContentViewModelBase
    {
        #region Fields

        /// <summary>
        /// Kept as text, not a number. Validate only checks that it is non-empty, so a value
        /// returned by the expression builder can be stored here.
        /// </summary>
        private string m_Index;
        private SelectListItemSelectionMode m_SelectListItemSelectionMode = SelectListItemSelectionMode.WithText;
        /// <summary>
        /// Starts empty, so the default text mode fails validation until a value is entered.
        /// </summary>
        private string m_Text = string.Empty;
        private bool m_IsTextInvalid = false;
        /// <summary>
        /// Matching the first item is the default sub-mode for text selection.
        /// </summary>
        private SelectListItemWithTextSelectionMode m_SelectListItemWithTextSelectionMode = SelectListItemWithTextSelectionMode.First;
        private bool m_IsIndexInvalid = false;

        #endregion

        #region Constructors

        public SelectListItemViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
        }

        #endregion

        #region Properties

        public SelectListItemSelectionMode SelectListItemSelectionMode
        {
            get
            {
                return m_SelectListItemSelectionMode;
            }
            set
            {
                m_SelectListItemSelectionMode = value;
                RaisePropertyChanged(nameof(SelectListItemSelectionMode), true);
            }
        }
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
                RaisePropertyChanged(nameof(Text), true);
            }
        }

        public bool IsTextInvalid
        {
            get
            {
                return m_IsTextInvalid;
            }
            set
            {
                m_IsTextInvalid = value;
                RaisePropertyChanged(nameof(IsTextInvalid), false);
            }
        }

        public SelectListItemWithTextSelectionMode SelectListItemWithTextSelectionMode
        {
            get
            {
                return m_SelectListItemWithTextSelectionMode;
            }
            set
            {
                m_SelectListItemWithTextSelectionMode = value;
                RaisePropertyChanged(nameof(SelectListItemWithTextSelectionMode), true);
            }
        }

        public string Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                m_Index = value;
                RaisePropertyChanged(nameof(Index), true);
            }
        }

        public bool IsIndexInvalid
        {
            get
            {
                return m_IsIndexInvalid;
            }
            set
            {
                m_IsIndexInvalid = value;
                RaisePropertyChanged(nameof(IsIndexInvalid), false);
            }
        }

        #endregion
        
        #region Methods

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam amlParam, IDataBinder binder)> results = new List<(AmlParam amlParam, IDataBinder binder)>();

            ActivityInfo activityInfo = PluginCoordinator.InteractivitySelectListItemActivityInfo;
            ContextStub context = new ContextStub
            {
                Info = activityInfo
            };

            var activityParam = AmPluginComponent.CreateParam(activityInfo);
            // Finds the binder LoadStep registered. It is null for a freshly recorded step.
            var binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is BamSetSelectedListItemBinder) as BamSetSelectedListItemBinder;

            // Runtime AML, or no loaded binder, gets a new binder and param. Otherwise the loaded
            // binder and its stored param are reused so the existing step is overwritten.
            if (isRuntimeAml || binder == null)
            {
                binder = (BamSetSelectedListItemBinder)CreateBinder(activityInfo);
            }
            else
            {
                activityParam = m_IncomingBinders[binder].StepParam;
            }

            // Text is set first and the switch below replaces it for the index mode. All-items
            // mode keeps it, so with Text "foo" that step saves ActionParam "foo".
            binder.ActionParam = Text;
            binder.WindowTitle = WindowTitle;
            binder.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);
            binder.WindowClass = WindowClass;
            binder.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);
            binder.WindowHandle = WindowHandle;
            binder.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);

            // Cleared before refilling so that a reused binder does not collect duplicate
            // properties.
            binder.ObjectProperties.Clear();
            foreach (var property in ControlProperties)
            {
                // A null value becomes empty, and "%" is doubled ("50%" is saved as "50%%").
                // LoadStep reverses this.
                binder.ObjectProperties.Add(new Plugins.Dissection.Binders.ObjectPropertyBinding(property.Name, (property.Value ?? string.Empty).Replace("%", "%%"), property.IsEnabled));
            }

            // Maps view modes to binder modes: text with first/last/all becomes First/Last/All,
            // index becomes AtIndex with Index as ActionParam, and all items becomes SelectAll.
            switch (SelectListItemSelectionMode)
            {
                case SelectListItemSelectionMode.WithText:
                    binder.ActionParam = Text;
                    // A sub-mode outside these three cases leaves SelectionMode at whatever the
                    // new or loaded binder already held.
                    switch (SelectListItemWithTextSelectionMode)
                    {
                        case Recorder.Core.SelectListItemWithTextSelectionMode.First: 
                            binder.SelectionMode = ListItemSelectionMode.First;
                            break;
                        case Recorder.Core.SelectListItemWithTextSelectionMode.Last: 
                            binder.SelectionMode = ListItemSelectionMode.Last;
                            break;
                        case Recorder.Core.SelectListItemWithTextSelectionMode.All: 
                            binder.SelectionMode = ListItemSelectionMode.All;
                            break;
                    }
                    break;
                case SelectListItemSelectionMode.AtIndex:
                    binder.ActionParam = Index;
                    binder.SelectionMode = ListItemSelectionMode.AtIndex;
                    break;
                case SelectListItemSelectionMode.AllItems:
                    binder.SelectionMode = ListItemSelectionMode.SelectAll;
                    break;
            }

            // Saves the binder into the param. A single step is always returned.
            binder.Save(activityParam, context);
            results.Add((activityParam, binder));

            return results;
        }

        protected override void LaunchExpressionBuilderCommandExecuted()
        {
            // Text mode edits SelectedText. Every other mode, all items included, edits Index.
            if (SelectListItemSelectionMode == SelectListItemSelectionMode.WithText)
            {
                string expressionResult = DialogService.LaunchExpressionBuilder(this, SelectedText, false);
                // A null or empty result from the builder leaves the current value unchanged.
                if (!string.IsNullOrEmpty(expressionResult))
                {
                    SelectedText = expressionResult;
                }
            }
            else 
            {
                string expressionResult = DialogService.LaunchExpressionBuilder(this, Index, false);
                if (!string.IsNullOrEmpty(expressionResult))
                {
                    Index = expressionResult;
                }
            }
        }

        /// <summary>
        /// Only the first stored step is read, and any further steps are ignored.
        /// </summary>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                ContextStub context = new ContextStub();

                var activityParam = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);

                var activityInfo = pluginCoordinator.GetActivityInfo(activityParam);
                context.Info = activityInfo;

                var binder = CreateBinder(activityInfo);
                // A step of any other binder type is not loaded, and the properties keep their
                // defaults.
                if (binder is BamSetSelectedListItemBinder)
                {
                    var castedBinder = (BamSetSelectedListItemBinder)binder;
                    activityParam.Activity = activityInfo;
                    activityParam.ApplyActivityConstraints();
                    castedBinder.Load(activityParam, context);
                    // Registering the binder with its param, version and enabled state lets
                    // BuildInputTags update this step instead of creating one.
                    m_IncomingBinders.Add(castedBinder, new TaskStepInfoConstruct() { StepParam = activityParam, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });

                    ControlProperties.Clear();
                    foreach (var property in castedBinder.ObjectProperties)
                    {
                        // Halves the "%%" written on save, so "50%%" becomes "50%". A null value
                        // stays null.
                        ControlProperties.Add(new AccessibleProperty(property.Name, property.Value?.Replace("%%", "%"), property.IsEnabled));
                    }

                    // Reverses the mapping in BuildInputTags. SelectAll restores no text. Any
                    // other SelectionMode changes none of the mode properties.
                    if (castedBinder.SelectionMode == ListItemSelectionMode.SelectAll)
                        SelectListItemSelectionMode = SelectListItemSelectionMode.AllItems;
                    else if (castedBinder.SelectionMode == ListItemSelectionMode.AtIndex)
                    {
                        SelectListItemSelectionMode = SelectListItemSelectionMode.AtIndex;
                        Index = castedBinder.ActionParam;
                    }
                    else if (castedBinder.SelectionMode == ListItemSelectionMode.All)
                    {
                        SelectListItemSelectionMode = SelectListItemSelectionMode.WithText;
                        SelectListItemWithTextSelectionMode = Recorder.Core.SelectListItemWithTextSelectionMode.All;
                        Text = castedBinder.ActionParam;
                    }
                    else if (castedBinder.SelectionMode == ListItemSelectionMode.First)
                    {
                        SelectListItemSelectionMode = SelectListItemSelectionMode.WithText;
                        SelectListItemWithTextSelectionMode = Recorder.Core.SelectListItemWithTextSelectionMode.First;
                        Text = castedBinder.ActionParam;
                    }
                    else if (castedBinder.SelectionMode == ListItemSelectionMode.Last)
                    {
                        SelectListItemSelectionMode = SelectListItemSelectionMode.WithText;
                        SelectListItemWithTextSelectionMode = Recorder.Core.SelectListItemWithTextSelectionMode.Last;
                        Text = castedBinder.ActionParam;
                    }
                }
            }
        }

        internal override bool Validate()
        {
            IsTextInvalid = false;
            IsIndexInvalid = false;

            // Errors and both flags are reset on every call, so a switch of mode leaves no stale
            // errors.
            ValidationErrors.Clear();
            if (SelectListItemSelectionMode == SelectListItemSelectionMode.WithText)
            {
                // Only null or empty text fails; whitespace-only text passes.
                IsTextInvalid = string.IsNullOrEmpty(Text);
                if (IsTextInvalid)
                    ValidationErrors.Add(BelveNex.Resources.Recorder.Recorder.R.SpecifyValue);
            }
            else if (SelectListItemSelectionMode == SelectListItemSelectionMode.AtIndex)
            {
                // Any non-empty Index passes, whether or not it parses as a number.
                IsIndexInvalid = string.IsNullOrEmpty(Index);

                if (IsIndexInvalid)
                    ValidationErrors.Add(BelveNex.Resources.Recorder.Recorder.R.SpecifyIndex);
            }

            // All-items mode checks nothing, so it always returns true with no errors.
            return !IsTextInvalid && !IsIndexInvalid;
        }
        #endregion
    }
}
