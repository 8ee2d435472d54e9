/*
 * Shared base for content view models that send typed keystrokes. A subclass supplies Keystrokes
 * as markup text, LoadStep reads that text from the first original step, and BuildInputTags writes
 * it back through a SendKeystrokesBinder. LoadStep registers the loaded binder in
 * m_IncomingBinders, and BuildInputTags looks it up there to reuse the saved param when the step
 * is edited.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Keyboard
{
    /// <summary>
    /// Base view model for the keyboard action.
    /// </summary>
    public abstract class KeyboardInputContentViewModelBase : StepContentViewModelBase
    {
        /// <summary>
        /// String representing the keystrokes in markup form.
        /// </summary>
        public abstract string Keystrokes { get; set; }
        
        /// <summary>
        /// Base constructor for the view model.
        /// </summary>
        /// <param name="pluginCoordinator"></param>
        protected KeyboardInputContentViewModelBase(
            IRecorderPluginCoordinator pluginCoordinator,
            GalaSoft.MvvmLight.Messaging.IMessenger messenger,
            BelveNex.Utilities.v11.IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
        }

        /// <summary>
        /// Returns the nested command bindings.
        /// </summary>
        /// <returns></returns>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var taskSteps = new List<(AmlParam, IDataBinder)>();
            var activityInfo = this.PluginCoordinator.KeyboardInputActivityInfo;
            var context = new ContextStub { Info = activityInfo };

            var stepParam = activityInfo.CreateParam();

            // It stays null only until the condition below, which both looks up the incoming
            // binder and tests the result.
            var sendKeystrokesBinder = default(SendKeystrokesBinder);

            // When isRuntimeAml is true the || short-circuits, so the lookup is skipped and a
            // fresh binder and param are always used; otherwise a null lookup also falls back to a
            // fresh binder.
            if (isRuntimeAml || (sendKeystrokesBinder = this.m_IncomingBinders.Keys.FirstOrDefault(b => b is SendKeystrokesBinder) as SendKeystrokesBinder) == null)
                sendKeystrokesBinder = (SendKeystrokesBinder)this.CreateBinder(activityInfo);
            else
                stepParam = this.m_IncomingBinders[sendKeystrokesBinder].StepParam;

            // The subclass's Keystrokes getter runs here, so a subclass that derives its markup
            // from another selection supplies that markup at save time.
            sendKeystrokesBinder.Keystrokes = Keystrokes;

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
            // There is no count check here: First throws InvalidOperationException when
            // m_OriginalSteps is empty, so at least one original step must be present before this
            // runs.
            var context = new ContextStub();

            var aml = this.m_OriginalSteps.First().Aml.CreateParam();
            var info = pluginCoordinator.GetActivityInfo(aml);

            context.Info = info;

            var binder = this.CreateBinder(info);

            // A binder of another type leaves Keystrokes unchanged and registers nothing.
            if (binder is SendKeystrokesBinder)
            {
                var sb = (SendKeystrokesBinder)binder;

                aml.Activity = info;
                aml.ApplyActivityConstraints();

                sb.Load(aml, context);

                // Assigning through the overridable setter lets a subclass map the markup onto its
                // own state.
                this.Keystrokes = sb.Keystrokes;

                this.m_IncomingBinders.Add(sb, new TaskStepInfoConstruct
                {
                    StepParam = aml,
                    VersionID = this.m_OriginalSteps.First().VersionId,
                    Enabled = !this.m_OriginalSteps.First().IsDisabled
                });
            }
        }
    }
}
