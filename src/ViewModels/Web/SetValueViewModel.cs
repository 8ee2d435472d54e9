/*
 * Records and reloads a web step that sets an element's value, with a way to keep a loaded secured
 * value hidden. LoadStep restores the first original step into a SetBinder kept in
 * m_IncomingBinders. A loaded value that starts with "AM" and ends with "ME" goes into
 * m_SecuredContent, while NewValue shows a placeholder message and DisguiseValue is true.
 * BuildInputTags then saves either the typed NewValue or that held value, depending on
 * DisguiseValue, and appends the binder after the starting session tags.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public class SetValueViewModel : WebDocumentContentViewModelBase
    {
        #region ctor
        public SetValueViewModel(WebDocumentViewModel webDocumentViewModel, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webDocumentViewModel, webSelector, pluginCoordinator, messenger, helpManager) { }

        #endregion

        #region Properties

        /// <summary>
        /// Only LoadStep fills this, so for a new step it stays empty and a disguised save writes
        /// an empty string.
        /// </summary>
        protected string m_SecuredContent = string.Empty;

        private bool _SetAllMatches;
        public bool SetAllMatches
        {
            get { return _SetAllMatches; }
            set
            {
                _SetAllMatches = value;
                RaisePropertyChanged(nameof(SetAllMatches), true);
            }
        }

        /// <summary>
        /// When true, BuildInputTags saves m_SecuredContent instead of NewValue.
        /// </summary>
        private bool _DisguiseValue;
        public bool DisguiseValue
        {
            get { return _DisguiseValue; }
            set
            {
                _DisguiseValue = value;
                RaisePropertyChanged(nameof(DisguiseValue), true);
            }
        }

        private string _NewValue = string.Empty;
        public string NewValue
        {
            get { return _NewValue; }
            set
            {
                _NewValue = value;
                RaisePropertyChanged(nameof(NewValue), true);

                // Any change to the displayed text drops the disguise, so a user edit is saved as
                // typed instead of being replaced by the held secured value.
                DisguiseValue = false;
            }
        }

        private HtmlAttributeType _AttributeType;
        public HtmlAttributeType AttributeType
        {
            get { return _AttributeType; }
            set
            {
                _AttributeType = value;
                RaisePropertyChanged(nameof(AttributeType), true);
            }
        }

        private string _SpecificAttribute;
        public string SpecificAttribute
        {
            get { return _SpecificAttribute; }
            set
            {
                _SpecificAttribute = value;
                RaisePropertyChanged(nameof(SpecificAttribute), true);
            }
        }

        private string m_DatasetName;
        /// <summary>
        /// Gets or sets the name to store the extract table result set.
        /// </summary>
        public string DatasetName
        {
            get { return m_DatasetName; }
            set
            {
                m_DatasetName = value;
                RaisePropertyChanged(nameof(DatasetName), true);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// No field is checked, so this always reports valid after clearing earlier errors.
        /// </summary>
        internal override bool Validate()
        {
            ValidationErrors.Clear();
            return true;
        }

        /// <summary>
        /// Builds the parameters required to perform action execution on a runtime sandbox amp.
        /// </summary>
        /// <returns>Required parameters to perform action execution on a runtime sandbox amp.</returns>
        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            var tags = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = PluginCoordinator.WebSetValueActivityInfo;
            var context = new ContextStub { Info = info };
            var param = AmPluginComponent.CreateParam(info);

            // Only the first loaded SetBinder is considered; for runtime AML or when none was
            // loaded, a new one is made below.
            var binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is SetBinder) as SetBinder;

            //Create a new binder if we are entering this loop as part of runtime AML creation
            //Or if the incoming binder is null
            if (isRuntimeAml || binder == null)
            {
                binder = CreateBinder(info) as SetBinder;
            }
            else
            {
                // Editing an existing step saves into the parameter kept from LoadStep, not the
                // fresh one made above.
                param = m_IncomingBinders[binder].StepParam;
            }

            // Fills the binder from the document's BrowserBinderObject before the session name and
            // value below are set.
            m_WebDocumentViewModel.BrowserBinderObject.PopulateBinderForAMLCreation(binder);

            binder.SessionName = WebSessionName;
            // The ?? operators bind tighter than ?:, so a null on either side becomes an empty
            // string; for example, if a loaded "AMabcME" is left unedited, DisguiseValue is true
            // and "AMabcME" is saved even though NewValue holds the placeholder message.
            binder.NewValue = !DisguiseValue ? NewValue ?? string.Empty : m_SecuredContent ?? string.Empty;

            binder.Save(param, context);
            tags.Add((param, binder));

            return tags;
        }

        /// <summary>
        /// Loads a given set value step.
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
                if (binder is SetBinder setBinder)
                {
                    //Load the binder
                    param.Activity = info;
                    param.ApplyActivityConstraints();
                    setBinder.Load(param, context);
                    m_IncomingBinders.Add(setBinder, new Constructs.TaskStepInfoConstruct()
                    {
                        StepParam = param,
                        VersionID = m_OriginalSteps[0].VersionId,
                        Enabled = !m_OriginalSteps[0].IsDisabled
                    });
                    WebSessionName = setBinder.SessionName;
                    // Null, empty or whitespace values skip the prefix check and fall to the plain
                    // branch, where NewValue takes them as they are.
                    if (!string.IsNullOrWhiteSpace(setBinder.NewValue)
                        && setBinder.NewValue.StartsWith("AM") && setBinder.NewValue.EndsWith("ME"))
                    {
                        m_SecuredContent = setBinder.NewValue;
                        // Order matters: setting NewValue clears DisguiseValue, so DisguiseValue
                        // must be set true afterwards, or the placeholder text would be saved in
                        // place of the held value.
                        NewValue = BelveNex.Resources.Recorder.Recorder.R.DisguisedValueMessage;
                        DisguiseValue = true;
                    }
                    else
                    {
                        NewValue = setBinder.NewValue;
                        DisguiseValue = false;
                    }
                }
            }

            // The session is registered even when no step was loaded or the binder was not a
            // SetBinder.
            WebSelector.AddSession(this);
        }
        #endregion
    }
}
