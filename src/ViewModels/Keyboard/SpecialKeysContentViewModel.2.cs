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
    /// <summary>
    /// Edits a type-keys step that sends one special key, picked from the Windows system keys.
    /// </summary>
    public class SpecialKeysContentViewModel : KeyboardContentViewModelBase
    {
        private BaseControlKeys m_SelectedBaseUnit;
        private WindowsSystemKeys m_SelectedWindowsSystemKey;

        public SpecialKeysContentViewModel(IRecorderPluginCoordinator pluginCoordinator,
            IMessenger messenger, IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
            this.SelectedBaseUnit = BaseControlKeys.Ctrl;
            this.SelectedWindowsSystemKey = WindowsSystemKeys.Backspace;
        }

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
                // Choosing a key also replaces StringToSend through the extended key table; a key
                // missing from that table throws.
                this.StringToSend = this.m_ExtendedKeyDictionary[value];

                this.RaisePropertyChanged("SelectedWindowsSystemKey");
            }
        }

        /// <summary>
        /// An empty StringToSend produces no step at all.
        /// </summary>
        internal override IEnumerable<(AmlParam param, IDataBinder binder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam param, IDataBinder binder)> stepInfoConstructs = new List<(AmlParam param, IDataBinder binder)>();
            if (!string.IsNullOrEmpty(this.StringToSend))
            {
                ActivityInfo activityInfo = this.PluginCoordinator.InputTypeKeysActivityInfo;
                ContextStub context = new ContextStub { Info = activityInfo };
                AmlParam param = AmPluginComponent.CreateParam(activityInfo);

                var keysBinder = this.m_IncomingBinders.Keys.FirstOrDefault(b => b is TypeKeysBinder) as TypeKeysBinder;

                if (isRuntimeAml || keysBinder == null)
                {
                    keysBinder = (TypeKeysBinder) this.CreateBinder(activityInfo);
                }
                else
                {
                    param = this.m_IncomingBinders[keysBinder].StepParam;
                }

                keysBinder.Keys = this.StringToSend;
                keysBinder.Save(param, context);

                stepInfoConstructs.Add((param, keysBinder));
            }
            return stepInfoConstructs;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            if (this.m_OriginalSteps.Count > 0)
            {
                ContextStub context = new ContextStub();
                var param = AmPluginComponent.CreateParam(this.m_OriginalSteps[0].Aml);
                ActivityInfo activityInfo = pluginCoordinator.GetActivityInfo(param);
                context.Info = activityInfo;
                var binder = this.CreateBinder(activityInfo);
                // Only a type-keys step is loaded; the key text is restored into StringToSend, but
                // SelectedWindowsSystemKey keeps its default.
                if (binder is TypeKeysBinder)
                {
                    var castBinder = (TypeKeysBinder)binder;
                    param.Activity = activityInfo;
                    param.ApplyActivityConstraints();
                    castBinder.Load(param, context);
                    this.StringToSend = castBinder.Keys;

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
