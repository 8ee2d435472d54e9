/*
 * Edits a recorded mouse action on a control as up to two task steps. The first is a
 * move-mouse-to-object step that carries the window filters and the control's identifying
 * properties; the second is an optional click step. LoadStep reads the original steps, expecting
 * the move step first and the click second. It fills the editable properties and records each
 * loaded binder in m_IncomingBinders with its parameter, version id and enabled state.
 * BuildInputTags writes the properties back, reusing those loaded binders and parameters unless
 * runtime AML is requested. It emits pairs in the same move-then-click order that LoadStep
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using GalaSoft.MvvmLight.Messaging;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class MoveMouseViewModel : ControlInteractContentViewModelBase
    {
        /// <summary>
        /// These field defaults are overridden by the constructor, which selects SingleClick with
        /// the left button.
        /// </summary>
        private MouseClickType m_SelectedClickAction = MouseClickType.None;
        private MouseButton m_SelectedMouseButton = MouseButton.Left;

        public MoveMouseViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
            // Going through the setters raises change notices for both properties during
            // construction.
            this.SelectedClickAction = MouseClickType.SingleClick;
            this.SelectedMouseButton = MouseButton.Left;
        }

        /// <summary>
        /// None means no click step is built; after loading, it means the original had only one
        /// step.
        /// </summary>
        public MouseClickType SelectedClickAction
        {
            get { return this.m_SelectedClickAction; }
            set
            {
                this.m_SelectedClickAction = value;
                this.RaisePropertyChanged("SelectedClickAction");
            }
        }

        public MouseButton SelectedMouseButton
        {
            get { return this.m_SelectedMouseButton; }
            set
            {
                this.m_SelectedMouseButton = value;
                this.RaisePropertyChanged("SelectedMouseButton");
            }
        }

        /// <summary>
        /// Returns one pair for the move step, plus a second for the click when SelectedClickAction
        /// is not None. Both binders are saved into their parameters before being returned.
        /// </summary>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam param, IDataBinder binder)> stepInfoConstructs = new List<(AmlParam param, IDataBinder binder)>();

            ActivityInfo activityInfo = this.PluginCoordinator.InteractivityMoveMouseActivityInfo;
            ContextStub context = new ContextStub { Info = activityInfo };
            AmlParam param = AmPluginComponent.CreateParam(activityInfo);
            // A binder loaded by LoadStep is reused with its original StepParam. For runtime AML,
            // or when no binder was loaded, a new binder and a parameter created from the activity
            // info are used instead.
            var binder = this.m_IncomingBinders.Keys.FirstOrDefault(b => b is BamMoveMouseToObjectBinder) as BamMoveMouseToObjectBinder;
            if (isRuntimeAml || binder == null)
            {
                binder = (BamMoveMouseToObjectBinder)this.CreateBinder(activityInfo);
            }
            else
            {
                param = this.m_IncomingBinders[binder].StepParam;
            }
            binder.WindowTitle = this.WindowTitle;
            // Each window filter is switched on only when its value is non-empty, so an empty
            // title, class or handle plays no part in matching.
            binder.IsFilteredByWindowTitle = !string.IsNullOrEmpty(this.WindowTitle);
            binder.WindowClass = this.WindowClass;
            binder.IsFilteredByWindowClass = !string.IsNullOrEmpty(this.WindowClass);
            binder.WindowHandle = this.WindowHandle;
            binder.IsFilteredByWindowHandle = !string.IsNullOrEmpty(this.WindowHandle);

            // The property list is rebuilt from ControlProperties rather than merged, so
            // properties removed in the editor are dropped from the step.
            binder.ObjectProperties.Clear();
            foreach (AccessibleProperty property in this.ControlProperties)
            {
                // A null value is saved as empty, and each '%' is doubled; for example, "100%" is
                // written as "100%%", which LoadStep halves again.
                binder.ObjectProperties.Add(new ObjectPropertyBinding(property.Name, (property.Value ?? string.Empty).Replace("%", "%%"), property.IsEnabled));
            }
            binder.Save(param, context);
            stepInfoConstructs.Add((param, binder));
            if (this.SelectedClickAction != MouseClickType.None)
            {
                activityInfo = this.PluginCoordinator.InputClickMouseActivityInfo;
                // The same context object is reused, with its Info switched to the click activity
                // before the click binder saves.
                context.Info = activityInfo;
                param = AmPluginComponent.CreateParam(activityInfo);

                var clickBinder = this.m_IncomingBinders.Keys.FirstOrDefault(b => b is ClickMouseBinder) as ClickMouseBinder;
                if (isRuntimeAml || clickBinder == null)
                {
                    clickBinder = (ClickMouseBinder)this.CreateBinder(activityInfo);
                }
                else
                {
                    param = this.m_IncomingBinders[clickBinder].StepParam;
                }

                // SingleClick is the starting value and is kept for any click action the switch
                // below does not map.
                ClickType clickType = ClickType.SingleClick;
                switch (this.SelectedClickAction)
                {
                    case MouseClickType.None:
                        break;
                    case MouseClickType.SingleClick:
                        clickType = ClickType.SingleClick;
                        break;
                    case MouseClickType.DoubleClick:
                        clickType = ClickType.DoubleClick;
                        break;
                    case MouseClickType.HoldButton:
                        clickType = ClickType.HoldButton;
                        break;
                    case MouseClickType.ReleaseButton:
                        clickType = ClickType.ReleaseButton;
                        break;
                }
                
                clickBinder.Click = clickType;
                clickBinder.Button = this.SelectedMouseButton;

                clickBinder.Save(param, context);
                stepInfoConstructs.Add((param, clickBinder));
            }

            return stepInfoConstructs;
        }

        /// <summary>
        /// Does nothing when there are no original steps. Step 0 is loaded only if its activity
        /// yields a BamMoveMouseToObjectBinder, and step 1 only if it yields a ClickMouseBinder.
        /// Each loaded binder goes into m_IncomingBinders for BuildInputTags to reuse.
        /// </summary>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (this.m_OriginalSteps.Count > 0)
            {
                ContextStub context = new ContextStub();
                AmlParam moveParam = AmPluginComponent.CreateParam(this.m_OriginalSteps[0].Aml);
                ActivityInfo moveActivityInfo = pluginCoordinator.GetActivityInfo(moveParam);
                context.Info = moveActivityInfo;
                var moveBinder = this.CreateBinder(moveActivityInfo);
                if (moveBinder is BamMoveMouseToObjectBinder)
                {
                    var castBinder = (BamMoveMouseToObjectBinder)moveBinder;
                    moveParam.Activity = moveActivityInfo;
                    moveParam.ApplyActivityConstraints();
                    castBinder.Load(moveParam, context);
                    // Enabled is stored as the inverse of the original step's IsDisabled.
                    // VersionID carries the original's version id along with the parameter.
                    this.m_IncomingBinders.Add(castBinder,
                        new TaskStepInfoConstruct
                        {
                            StepParam = moveParam,
                            VersionID = this.m_OriginalSteps[0].VersionId,
                            Enabled = !this.m_OriginalSteps[0].IsDisabled
                        });

                    // Loading replaces the editor's control properties wholesale with those read
                    // from the move step.
                    this.ControlProperties.Clear();
                    foreach (ObjectPropertyBinding property in castBinder.ObjectProperties)
                    {
                        // Saved values have each percent sign doubled; they are read back as plain
                        // values, so a later save doubles them only once.
                        this.ControlProperties.Add(new AccessibleProperty(property.Name, property.Value?.Replace("%%", "%"), property.IsEnabled));
                    }
                }
                // Whether a click is shown depends on the presence of a second original step; with
                // only one step, the action becomes None.
                if (this.m_OriginalSteps.Count > 1)
                {
                    AmlParam clickParam = AmPluginComponent.CreateParam(this.m_OriginalSteps[1].Aml);
                    ActivityInfo clickActivityInfo = pluginCoordinator.GetActivityInfo(clickParam);
                    context.Info = clickActivityInfo;
                    var clickBinder = this.CreateBinder(clickActivityInfo);
                    // If the second step is not a click step, the click settings keep their
                    // current values, which by default are SingleClick with the left button.
                    if (clickBinder is ClickMouseBinder)
                    {
                        var castBinder = (ClickMouseBinder)clickBinder;
                        clickParam.Activity = clickActivityInfo;
                        clickParam.ApplyActivityConstraints();
                        castBinder.Load(clickParam, context);
                        this.m_IncomingBinders.Add(castBinder,
                            new TaskStepInfoConstruct
                            {
                                StepParam = clickParam,
                                VersionID = this.m_OriginalSteps[1].VersionId,
                                Enabled = !this.m_OriginalSteps[1].IsDisabled
                            });

                        this.SelectedMouseButton = castBinder.Button;
                        // A Click value outside these four cases leaves SelectedClickAction
                        // unchanged.
                        switch (castBinder.Click)
                        {
                            case ClickType.SingleClick:
                                this.SelectedClickAction = MouseClickType.SingleClick;
                                break;
                            case ClickType.DoubleClick:
                                this.SelectedClickAction = MouseClickType.DoubleClick;
                                break;
                            case ClickType.HoldButton:
                                this.SelectedClickAction = MouseClickType.HoldButton;
                                break;
                            case ClickType.ReleaseButton:
                                this.SelectedClickAction = MouseClickType.ReleaseButton;
                                break;
                        }
                    }
                }
                else
                {
                    this.SelectedClickAction = MouseClickType.None;
                }
            }
        }
    }
}
