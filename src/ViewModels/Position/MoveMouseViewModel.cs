/*
 * Edits one recorded mouse step made of up to three stored steps: an optional window focus, a
 * mouse move and an optional click. LoadStep reads the original steps in that order into
 * m_IncomingBinders and copies their values into this view model's properties. BuildInputTags
 * writes the properties back out through the same binders, reusing each stored step parameter so
 * an existing step is updated rather than recreated. The focus step is written only when
 * positioning is Window, and the click only when the click action is not None. LoadStep has to run
 * before BuildInputTags for stored steps to be reused.
 */
using BelveNex.Accessibility;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Plugins.Dissection.Binders.Window;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Position
{
    public class MoveMouseViewModel : StepContentViewModelBase
    {
        /// <summary>
        /// Coordinates stay the strings passed in. The window fields are assigned afterwards by
        /// PositionViewModel, and LoadStep may overwrite all of these from stored steps.
        /// </summary>
        public MoveMouseViewModel(MousePositioning mousePositioning, string x, string y, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
            MousePositioning = mousePositioning;
            X = x;
            Y = y;
        }

        private string X { get; set; }
        private string Y { get; set; }
        private MousePositioning MousePositioning { get; set; }
        public string WindowTitle { get; set; }
        public string WindowClass { get; set; }
        public string WindowHandle { get; set; }
        public List<AccessibleProperty> ControlProperties { get; private set; }

        /// <summary>
        /// Together with m_SelectedMouseButton this defaults to a single left click, so
        /// BuildInputTags emits a click step unless the action is set to None.
        /// </summary>
        private MouseClickType m_SelectedClickAction = MouseClickType.SingleClick;
        public MouseClickType SelectedClickAction
        {
            get
            {
                return m_SelectedClickAction;
            }
            set
            {
                m_SelectedClickAction = value;
                RaisePropertyChanged(nameof(SelectedClickAction), true);
            }
        }

        private MouseButton m_SelectedMouseButton = MouseButton.Left;
        public MouseButton SelectedMouseButton
        {
            get
            {
                return m_SelectedMouseButton;
            }
            set
            {
                m_SelectedMouseButton = value;
                RaisePropertyChanged(nameof(SelectedMouseButton), true);
            }
        }

        #region overrides
        /// <summary>
        /// Implements the abstract BuildInputTags() defined in the base class, StepContentViewModelBase
        /// </summary>
        /// <param name="isRuntimeAml"></param>
        internal override IEnumerable<(AmlParam, IDataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            // Entries are added in the order focus, move, click, which is the positional order
            // LoadStep expects when reading the steps back.
            var list = new List<(AmlParam, IDataBinder)>();
            // One context is shared by every binder save, and its Info is reassigned before each
            // Save so each binder sees its own activity.
            var ctx = new ContextStub();
            ActivityInfo info;
            AmlParam param;

            if (MousePositioning == MousePositioning.Window)
            {
                // Need to do this before escaping the stuff
                var windowTitle = (WindowTitle ?? string.Empty).Replace("%", "%%");

                info = PluginCoordinator.WindowFocusActivityInfo;
                param = AmPluginComponent.CreateParam(info);

                ctx.Info = info;
                // Reuses the focus binder loaded by LoadStep, if any. For runtime output, or when
                // none was loaded, a fresh binder is made and the freshly created param is kept;
                // otherwise the stored StepParam is overwritten in place so the existing step
                // keeps its version and enabled state.
                FocusBinder wBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is FocusBinder) as FocusBinder;
                if (isRuntimeAml || wBinder == null)
                {
                    wBinder = (FocusBinder)CreateBinder(info);
                }
                else
                {
                    param = m_IncomingBinders[wBinder].StepParam;
                }

                wBinder.WindowTitle = WindowTitle;
                // Each filter is switched on only when its value is non-empty; e.g. title "Report"
                // with class and handle null turns on just IsFilteredByWindowTitle.
                wBinder.IsFilteredByWindowTitle = !string.IsNullOrEmpty(WindowTitle);
                wBinder.WindowClass = WindowClass;
                wBinder.IsFilteredByWindowClass = !string.IsNullOrEmpty(WindowClass);
                wBinder.WindowHandle = WindowHandle;
                wBinder.IsFilteredByWindowHandle = !string.IsNullOrEmpty(WindowHandle);

                wBinder.Save(param, ctx);
                list.Add((param, wBinder));
            }

            #region Move Mouse
            info = PluginCoordinator.InputMoveMouseActivityInfo;
            param = BelveNex.Plugins.AmPluginComponent.CreateParam(info);

            // check to see if the step already exists.  We don't want to create a new one if it does.  
            ctx.Info = info;
            // Same reuse rule as the focus binder, but the move step is emitted for every
            // positioning mode.
            MoveMouseBinder mBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is MoveMouseBinder) as MoveMouseBinder;
            if (isRuntimeAml || mBinder == null)
            {
                mBinder = (MoveMouseBinder)CreateBinder(info);
            }
            else
            {
                param = m_IncomingBinders[mBinder].StepParam;
            }

            mBinder.MousePositioning = MousePositioning;
            // Coordinates are passed on as strings without any parsing here.
            mBinder.X = X;
            mBinder.Y = Y;

            mBinder.Save(param, ctx);
            list.Add((param, mBinder));
            #endregion

            #region Mouse Click

            // None suppresses the click step entirely, so any stored click binder is left out of
            // the returned list.
            if (SelectedClickAction != MouseClickType.None)
            {
                info = PluginCoordinator.InputClickMouseActivityInfo;
                param = AmPluginComponent.CreateParam(info);
                ctx.Info = info;
                ClickMouseBinder cBinder = m_IncomingBinders.Keys.FirstOrDefault(b => b is ClickMouseBinder) as ClickMouseBinder;
                if (isRuntimeAml || cBinder == null)
                {
                    cBinder = (ClickMouseBinder)CreateBinder(info);
                }
                else
                {
                    param = m_IncomingBinders[cBinder].StepParam;
                }

                // Maps the view's MouseClickType onto the binder's ClickType. None cannot reach
                // this switch because of the guard above, and an unlisted value falls back to
                // SingleClick.
                ClickType click = ClickType.SingleClick;

                switch (SelectedClickAction)
                {
                    case MouseClickType.None:
                        break;
                    case MouseClickType.SingleClick:
                        click = ClickType.SingleClick;
                        break;
                    case MouseClickType.DoubleClick:
                        click = ClickType.DoubleClick;
                        break;
                    case MouseClickType.HoldButton:
                        click = ClickType.HoldButton;
                        break;
                    case MouseClickType.ReleaseButton:
                        click = ClickType.ReleaseButton;
                        break;
                    default:
                        break;
                }

                cBinder.Click = click;
                cBinder.Button = SelectedMouseButton;

                cBinder.Save(param, ctx);
                list.Add((param, cBinder));
            }
            #endregion

            return list;
        }

        /// <summary>
        /// Reads m_OriginalSteps by position: step 0 is either a focus step or the move step, the
        /// move step is at index 1 when a focus step came first, and the click, if present, is the
        /// step right after those stored. Each recognised binder is added to m_IncomingBinders with
        /// its param, version and enabled flag, and its values are copied into the properties.
        /// </summary>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (m_OriginalSteps.Count > 0)
            {
                #region Wait for Window
                // parse the wait for window
                IDataBinder mBinder = null;

                // Index of the move step within m_OriginalSteps: 0 unless a focus step precedes
                // it.
                int index = 0;

                var ctx = new ContextStub();

                var param = BelveNex.Plugins.AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);

                var info = pluginCoordinator.GetActivityInfo(param);
                ctx.Info = info;

                // The binder type follows the activity of step 0; anything other than a focus
                // binder is kept as the candidate move binder.
                var wBinder = CreateBinder(info);

                if (wBinder is FocusBinder)
                {
                    var asWBinder = (FocusBinder)wBinder;
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    asWBinder.Load(param, ctx);
                    // A clone is stored, so the stored StepParam is a separate object from the one
                    // loaded here.
                    var paramToUse = (AmlParam)param.Clone();

                    m_IncomingBinders.Add(asWBinder, new TaskStepInfoConstruct() { StepParam = paramToUse, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });
                    // Kept escaped as saved ("50%% done"), since BuildInputTags writes it straight back.
                    WindowTitle = asWBinder.WindowTitle ?? string.Empty;
                }
                else
                {
                    mBinder = wBinder;
                }
                #endregion
                #region Move Mouse

                // parse the move mouse
                if (mBinder == null)
                {
                    // When step 0 was a focus step, a second original step has to exist here.
                    param = AmPluginComponent.CreateParam(m_OriginalSteps[1].Aml);

                    info = pluginCoordinator.GetActivityInfo(param);
                    ctx.Info = info;

                    mBinder = CreateBinder(info);
                    index = 1;
                }

                // If this is not a move step, nothing is stored and the position fields keep their
                // constructor values.
                if (mBinder is MoveMouseBinder)
                {
                    var asMBinder = (MoveMouseBinder)mBinder;

                    asMBinder.Load(param, ctx);
                    param.Activity = info;
                    m_IncomingBinders.Add(asMBinder, new TaskStepInfoConstruct() { StepParam = param, VersionID = m_OriginalSteps[index].VersionId, Enabled = !m_OriginalSteps[index].IsDisabled });
                    MousePositioning = asMBinder.MousePositioning;
                    X = asMBinder.X;
                    Y = asMBinder.Y;
                }
                #endregion
                #region Mouse Click

                // The click step's index equals the number of binders stored so far: with focus
                // and move stored, Count is 2 and step 2 is read; with only a move stored, step 1
                // is read.
                if (m_OriginalSteps.Count > m_IncomingBinders.Count)
                {
                    param = AmPluginComponent.CreateParam(m_OriginalSteps[m_IncomingBinders.Count].Aml);

                    info = pluginCoordinator.GetActivityInfo(param);
                    ctx.Info = info;

                    var cBinder = CreateBinder(info);
                    if (cBinder is ClickMouseBinder)
                    {
                        var asCBinder = (ClickMouseBinder)cBinder;
                        asCBinder.Load(param, ctx);
                        param.Activity = info;
                        // m_IncomingBinders.Count inside the initializer is evaluated before Add
                        // runs, so it still indexes the same step read above.
                        m_IncomingBinders.Add(asCBinder, new TaskStepInfoConstruct() { StepParam = param, VersionID = m_OriginalSteps[m_IncomingBinders.Count].VersionId, Enabled = !m_OriginalSteps[m_IncomingBinders.Count].IsDisabled });
                        // Both values go through their setters, so change notifications are
                        // raised.
                        SelectedMouseButton = asCBinder.Button;

                        // Reverse of the mapping in BuildInputTags; an unlisted ClickType leaves
                        // the current action, SingleClick unless changed.
                        switch (asCBinder.Click)
                        {
                            case ClickType.SingleClick:
                                SelectedClickAction = MouseClickType.SingleClick;
                                break;
                            case ClickType.DoubleClick:
                                SelectedClickAction = MouseClickType.DoubleClick;
                                break;
                            case ClickType.HoldButton:
                                SelectedClickAction = MouseClickType.HoldButton;
                                break;
                            case ClickType.ReleaseButton:
                                SelectedClickAction = MouseClickType.ReleaseButton;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // With no step left after those stored, the recording had no click, and None
                    // stops BuildInputTags from adding one.
                    SelectedClickAction = MouseClickType.None;
                }
                #endregion
            }
        }

        #endregion
    }
}
