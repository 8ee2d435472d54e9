/*
 * Edits a step that writes text into a control. LoadStep reads the first original step into Text
 * and ControlProperties and stores its binder with the step's parameters in m_IncomingBinders.
 * BuildInputTags then returns one parameter and binder pair: for a non-runtime build it updates
 * that stored binder and parameter, otherwise it saves into a fresh binder, so LoadStep must run
 * first for the saved step to be reused.
 */
using System.Collections.Generic;
using System.Linq;

using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Binders;
using BelveNex.Plugins.Dissection.Binders.Interactivity;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public class SetTextViewModel : ControlInteractContentViewModelBase
    {
        //Set interactivity aml format
        private string m_Text;

        public SetTextViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) : base(pluginCoordinator, messenger, helpManager)
        {
        }

        public string Text
        {
            get => m_Text;
            set
            {
                m_Text = value;
                this.RaisePropertyChanged("Text", true);
            }
        }

        /// <summary>
        /// A runtime build always starts from a new binder and parameter, even when a loaded binder
        /// exists.
        /// </summary>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var retObj = new List<(AmlParam Parameter, IDataBinder Binder)>();
            var info = this.PluginCoordinator.InteractivitySetTextActivityInfo;
            var context = new ContextStub() { Info = info };
            var setTextParameters = AmPluginComponent.CreateParam(info);
            var existingbinder = this.m_IncomingBinders.Keys.FirstOrDefault(b => b is BamSetTextBinder) as BamSetTextBinder;

            BamSetTextBinder setTextBinder;
            if (isRuntimeAml || (existingbinder == null))
            {
                setTextBinder = (BamSetTextBinder)CreateBinder(info);
            }
            else
            {
                // Reuses the loaded step's parameter so saving overwrites it instead of making a
                // new one.
                setTextParameters = this.m_IncomingBinders[existingbinder].StepParam;
                setTextBinder = existingbinder;
            }

            setTextBinder.Text = this.Text;
            setTextBinder.WindowTitle = this.WindowTitle;
            // Each window filter is on only when its value is non-empty; from a live control
            // usually just one of the three is set.
            setTextBinder.IsFilteredByWindowTitle = !string.IsNullOrEmpty(this.WindowTitle);
            setTextBinder.WindowClass = this.WindowClass;
            setTextBinder.IsFilteredByWindowClass = !string.IsNullOrEmpty(this.WindowClass);
            setTextBinder.WindowHandle = this.WindowHandle;
            setTextBinder.IsFilteredByWindowHandle = !string.IsNullOrEmpty(this.WindowHandle);

            //// Add the node properties, if any
            setTextBinder.ObjectProperties.Clear();
            foreach (Accessibility.AccessibleProperty prop in this.ControlProperties)
            {
                // A null value is written as empty and "%" is doubled, e.g. "100%" becomes
                // "100%%"; LoadStep turns "%%" back into "%".
                setTextBinder.ObjectProperties.Add(new ObjectPropertyBinding(prop.Name, (prop.Value ?? string.Empty).Replace("%", "%%"), prop.IsEnabled));
            }

            setTextBinder.Save(setTextParameters, context);
            retObj.Add((setTextParameters, setTextBinder));
            return retObj;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // Only the first original step is read; with none, nothing is loaded.
            if (this.m_OriginalSteps.Any())
            {
                var context = new ContextStub();
                var param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var info = pluginCoordinator.GetActivityInfo(param);
                context.Info = info;
                var iBinder = this.CreateBinder(info);
                // A step whose activity yields another binder type loads nothing and is not
                // stored.
                if (iBinder is BamSetTextBinder binder)
                {
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    binder.Load(param, context);
                    //Store the step info
                    this.m_IncomingBinders.Add(binder, new Constructs.TaskStepInfoConstruct() { StepParam = param, VersionID = this.m_OriginalSteps[0].VersionId, Enabled = !this.m_OriginalSteps[0].IsDisabled });

                    this.Text = binder.Text;
                    // Replaces, not merges, any properties already held with those from the saved
                    // binder.
                    this.ControlProperties.Clear();
                    foreach (ObjectPropertyBinding prop in binder.ObjectProperties)
                    {
                        ControlProperties.Add(new Accessibility.AccessibleProperty(prop.Name, prop.Value?.Replace("%%", "%"), prop.IsEnabled));   
                    }
                }
            }
        }
    }
}
