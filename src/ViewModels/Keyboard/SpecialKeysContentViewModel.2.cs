/*
 * Edits a keyboard step that sends a special key as a keystroke string. Choosing a Windows system
 * key sets Keystrokes to that key's marker from a table each instance builds at creation. The
 * table is built by parsing every WindowsSystemKeys name into a SpecialKey, so a name with no
 * matching SpecialKey makes construction throw. BuildInputTags turns a non-empty Keystrokes into
 * one send-keystrokes step, reusing the binder and parameter that LoadStep registered unless
 * runtime AML is requested. LoadStep restores Keystrokes from the first original step.
 */
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using GalaSoft.MvvmLight.Messaging;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.ViewModels.Keyboard
{
    public partial class SpecialKeysContentViewModel : KeyboardInputContentViewModelBase
    {
        /// <summary>
        /// Backs SelectedBaseUnit, whose setter only raises a change notice and does not alter
        /// Keystrokes.
        /// </summary>
        private BaseControlKeys m_SelectedBaseUnit;
        private WindowsSystemKeys m_SelectedWindowsSystemKey;

        /// <summary>
        /// The marker of each Windows system key: the plugin's marker of the special key of the same name.
        /// </summary>
        private readonly Dictionary<WindowsSystemKeys, string> m_ExtendedKeyDictionary = System.Enum.GetValues<WindowsSystemKeys>().ToDictionary(k => k,
            k => Plugins.Dissection.Activities.Input.SendKeystrokesActivity.GetDefaultMarker(System.Enum.Parse<Plugins.Dissection.SpecialKey>(k.ToString())));

        public BaseControlKeys SelectedBaseUnit
        {
            get { return this.m_SelectedBaseUnit; }
            set
            {
                this.m_SelectedBaseUnit = value;
                this.RaisePropertyChanged("SelectedBaseUnit");
            }
        }

        public WindowsSystemKeys SelectedWindowsSystemKey
        {
            get { return this.m_SelectedWindowsSystemKey; }
            set
            {
                this.m_SelectedWindowsSystemKey = value;
                // Choosing a key also replaces Keystrokes through the extended key table; a key
                // missing from that table throws.
                this.Keystrokes = this.m_ExtendedKeyDictionary[value];

                // The notice is raised after Keystrokes is replaced, so listeners already see the
                // new key text.
                this.RaisePropertyChanged("SelectedWindowsSystemKey");
            }
        }

        /// <summary>
        /// An empty Keystrokes produces no step at all.
        /// </summary>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam param, IDataBinder binder)> stepInfoConstructs = new List<(AmlParam param, IDataBinder binder)>();
            if (!string.IsNullOrEmpty(this.Keystrokes))
            {
                ActivityInfo activityInfo = this.PluginCoordinator.KeyboardInputActivityInfo;
                ContextStub context = new ContextStub { Info = activityInfo };
                AmlParam param = AmPluginComponent.CreateParam(activityInfo);

                // A binder registered by LoadStep is reused with its original StepParam. For
                // runtime AML, or when no binder was loaded, a new binder and a parameter built
                // from the keyboard input activity are used instead.
                var keysBinder = this.m_IncomingBinders.Keys.FirstOrDefault(b => b is SendKeystrokesBinder) as SendKeystrokesBinder;

                if (isRuntimeAml || keysBinder == null)
                {
                    keysBinder = (SendKeystrokesBinder) this.CreateBinder(activityInfo);
                }
                else
                {
                    param = this.m_IncomingBinders[keysBinder].StepParam;
                }

                // The binder's Keystrokes is overwritten with the current text before it saves
                // into the parameter.
                keysBinder.Keystrokes = this.Keystrokes;
                keysBinder.Save(param, context);

                stepInfoConstructs.Add((param, keysBinder));
            }
            return stepInfoConstructs;
        }

        /// <summary>
        /// Only the first original step is read; with no original steps, nothing changes.
        /// </summary>
        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (this.m_OriginalSteps.Count > 0)
            {
                ContextStub context = new ContextStub();
                var param = AmPluginComponent.CreateParam(this.m_OriginalSteps[0].Aml);
                ActivityInfo activityInfo = pluginCoordinator.GetActivityInfo(param);
                context.Info = activityInfo;
                var binder = this.CreateBinder(activityInfo);
                // Only a send-keystrokes step is loaded; the key text is restored into Keystrokes, but
                // SelectedWindowsSystemKey keeps its default.
                if (binder is SendKeystrokesBinder)
                {
                    var castBinder = (SendKeystrokesBinder)binder;
                    param.Activity = activityInfo;
                    param.ApplyActivityConstraints();
                    castBinder.Load(param, context);
                    // Assigning Keystrokes here restores the text directly, without going through
                    // the system-key table.
                    this.Keystrokes = castBinder.Keystrokes;

                    // Enabled is stored as the inverse of the step's IsDisabled, so BuildInputTags
                    // can reuse this binder with the original parameter.
                    this.m_IncomingBinders.Add(castBinder,
                        new Constructs.TaskStepInfoConstruct
                        {
                            StepParam = param,
                            VersionID = this.m_OriginalSteps[0].VersionId,
                            Enabled = !this.m_OriginalSteps[0].IsDisabled
                        });
                }
            }
        }
    }
}
