/*
 * Provides the shared base for step editor view models: it turns a step's settings into AML markup
 * and serves the expression builder and the variable dropdowns. Derived classes build the AML
 * parameters in BuildInputTags, and GetAMLMarkup stamps each parameter with the serialized step
 * properties and with any enabled or version data kept from import. ImportTaskSteps fills
 * m_OriginalSteps and then calls LoadStep, so derived loading runs only after the list has been
 * rebuilt. Variable names come from the plugin coordinator and are re-read whenever the Variables
 * view is requested. Services are resolved through ServiceLocator, so the locator provider must
 * already be set.
 */
namespace BelveNex.Recorder.Core.ViewModels
{
    using BelveNex.ExpressionBuilder;
    using BelveNex.Plugins;
    using BelveNex.Recorder.Core.Constructs;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Recorder.Core.Helpers.UI;
    using BelveNex.Recorder.Core.ViewModels.Base;
    using BelveNex.Resources.TaskBuilder;
    using BelveNex.Tasks;
    using BelveNex.Utilities.v11;
    using CommonServiceLocator;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Xml.Linq;


    /// <summary>
    /// The base class for the default view model for Step views
    /// </summary>
    public abstract class StepContentViewModelBase : AMViewModelBase, IExpressionBuilderProvider
    {
        private string m_VariableName;
        protected readonly List<ExecutableStep> m_OriginalSteps = new List<ExecutableStep>();
        /// <summary>
        /// Maps a binder to the step info it was imported with; GetAMLMarkup looks binders up here
        /// to carry the disabled flag and version ID back into the output.
        /// </summary>
        protected readonly Dictionary<IDataBinder, TaskStepInfoConstruct> m_IncomingBinders = new Dictionary<IDataBinder, TaskStepInfoConstruct>();
        protected ObservableCollection<string> m_ValidationErrors = new ObservableCollection<string>();
        readonly IHelpManager _helpManager;
        readonly IInfoManager _infoManager;
        /// <summary>
        /// One collection that the Variables getter empties and refills on each read, so the view
        /// keeps one bound instance.
        /// </summary>
        protected readonly ObservableCollection<string> m_Variables = new ObservableCollection<string>();
        private RelayCommand m_LaunchExpressionBuilderCommand;
        private RelayCommand m_dropDownOpenedVariablesCommand;
        private string m_SelectedText = string.Empty;

        protected StepContentViewModelBase(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) : base(messenger)
        {
            _helpManager = helpManager ?? throw new ArgumentNullException("helpManager");
            // Resolved from the service locator rather than passed in, so IInfoManager must
            // already be registered before any derived view model is built.
            _infoManager = ServiceLocator.Current.GetInstance<IInfoManager>();
            PluginCoordinator = pluginCoordinator ?? throw new ArgumentNullException("pluginCoordinator");
        }

        protected IDialogService DialogService
        {
            // Resolved again on every access, not cached.
            get { return ServiceLocator.Current.GetInstance<IDialogService>(); }
        }


        /// <summary>
        /// Gets a reference to the RecorderPluginCoordinator
        /// </summary>
        public IRecorderPluginCoordinator PluginCoordinator
        {
            get;
            private set;
        }

        public ICollectionView Variables
        {
            get
            {
                // Rebuilt on every get, so raising PropertyChanged("Variables") is enough to pick
                // up new coordinator variables.
                m_Variables.Clear();
                foreach (var v in GetVariableList())
                {
                    m_Variables.Add(v);
                }
                return CollectionViewSource.GetDefaultView(m_Variables);
            }
        }

        public ObservableCollection<string> ValidationErrors
        {
            get { return m_ValidationErrors; }
        }

        public string SelectedText
        {
            get { return m_SelectedText; }
            set { m_SelectedText = value; RaisePropertyChanged("SelectedText"); }
        }

        /// <summary>
        /// Sets/gets the VariableName to contain the name of the variable for a specific (Get Text/Get Attribute) activity
        /// </summary>
        public string VariableName
        {
            get { return m_VariableName; }
            set { m_VariableName = value; RaisePropertyChanged("VariableName"); }
        }

        #region Methods
        /// <summary>
        /// Writes every public property as name=value and joins the pairs with single commas,
        /// doubling each comma inside a name or value. SetRecordStepConstructFromString undoes
        /// this. For example, StepLabel "a,b" gives "StepLabel=a,,b".
        /// </summary>
        protected static string ConvertPropertyBindingsToString(RecorderStepConstruct recorderStepConstruct)
        {
            var list = new List<string>();
            var properties = recorderStepConstruct.GetType().GetProperties();
            foreach (var property in properties)
            {
                var name = property.Name;
                var value = Convert.ToString(property.GetValue(recorderStepConstruct, null));
                list.Add(name.Replace(",", ",,") + "=" + (value ?? string.Empty).Replace(",", ",,"));
            }
            return string.Join(",", list);
        }

        internal virtual string GetAMLMarkup(RecorderStepConstruct recorderStepConstruct, bool isRuntimeAml)
        {
            var markup = new StringBuilder();
            // A missing StepID gets a new GUID and is written back to the construct, so later
            // calls keep the same ID.
            if (string.IsNullOrEmpty(recorderStepConstruct.StepID))
            {
                recorderStepConstruct.StepID = Guid.NewGuid().ToString();
            }
            // The base version yields no parameters, so unless a derived class overrides
            // BuildInputTags the result is an empty string.
            var amlParameters = BuildInputTags(isRuntimeAml);

            foreach (var item in amlParameters)
            {
                var amlParam = item.amlParam;
                var dataBinder = item.dataBinder;
                // Every parameter gets the same serialized property string of the whole construct.
                amlParam.Set("AM_RECORDERPROPERTIES", ConvertPropertyBindingsToString(recorderStepConstruct));
                //If this task step was from a version plugin, set the ID and Enabled attributes
                if (m_IncomingBinders.ContainsKey(dataBinder))
                {
                    // AM_ENABLED is written only for disabled steps, and AM_VERSIONID only for
                    // versioned ones, so enabled, unversioned steps add neither attribute.
                    if (!m_IncomingBinders[dataBinder].Enabled)
                    {
                        amlParam.Set("AM_ENABLED", AmlUtilities.StringFromBoolean(false));
                    }
                    if (m_IncomingBinders[dataBinder].IsVersioned)
                    {
                        amlParam.Set("AM_VERSIONID", m_IncomingBinders[dataBinder].VersionID);
                    }
                }

                
                // Each parameter's markup goes on its own line.
                markup.AppendLine(amlParam.Markup);
                
            }

            return markup.ToString();
        }


        internal virtual IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            return new (AmlParam, IDataBinder)[] { };
        }

        internal void ImportTaskSteps(List<ExecutableStep> taskSteps, IRecorderPluginCoordinator pluginCoordinator)
        {
            m_OriginalSteps.Clear();

            //Loop through each of the steps being imported
            foreach (var step in taskSteps)
            {
                //If we have a versionId attribute, apply it to the step
                if (!string.IsNullOrEmpty(step.VersionId))
                {
                    // Only steps with a non-empty VersionId go through ApplyVersionIdAttribute
                    // before they are stored.
                    ApplyVersionIdAttribute(step);
                }
                m_OriginalSteps.Add(step);
            }

            // Runs after all steps are stored, so the derived LoadStep works on the full imported
            // set.
            LoadStep(pluginCoordinator);
        }

        /// <summary>
        /// Create's a IDataBinder from a given ActivityInfo's DataBinderType
        /// </summary>
        protected IDataBinder CreateBinder(ActivityInfo info)
        {
            // Reads the attribute declared directly on the runtime type of info; inherited
            // attributes are not checked.
            var attr = info.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault() as ActivityAttribute;
            // With no attribute or no binder type, a GenericBinder is used.
            if (attr is null || attr.BinderType == null)
                return new GenericBinder();
            // Needs a public parameterless constructor, and the result is null if the type does
            // not implement IDataBinder.
            return Activator.CreateInstance(attr.BinderType) as IDataBinder;
        }

        internal abstract void LoadStep(IRecorderPluginCoordinator pluginCoordinator);

        /// <summary>
        /// Root method for validating a step. 
        /// Derived classes with step level validation should override it.
        /// </summary>
        internal virtual bool Validate()
        {
            return true;
        }

        //Retrieve the list of variables that will be provided to the view component
        private List<string> GetVariableList()
        {
            // Tolerates either coordinator list being null. Union keeps first-seen order and drops
            // duplicates, e.g. [A,B] with [B,C] gives [A,B,C].
            var variables = PluginCoordinator.AMTBVariableList
                ?? Enumerable.Empty<string>();

            variables = variables.Union(
                PluginCoordinator.VariableList ?? Enumerable.Empty<string>()
                );

            return variables.ToList();
        }
        #endregion

        #region Help Commands
        public void LaunchHelp(HelpTopics helpTopic)
        {
            _helpManager.OpenTopic(helpTopic);
        }
        
        private void LaunchHelp(int helpID)
        {
            _helpManager.OpenTopic(helpID);
        }
        #endregion

        #region Expression Builder
        public ICommand LaunchExpressionBuilderCommand
        {
            get
            {
                if (m_LaunchExpressionBuilderCommand == null)
                {
                    m_LaunchExpressionBuilderCommand = new RelayCommand(LaunchExpressionBuilderCommandExecuted);
                }
                return m_LaunchExpressionBuilderCommand;
            }
        }

        protected virtual void LaunchExpressionBuilderCommandExecuted()
        {
            // Passes this instance as the provider, so the builder calls back into
            // GetExpressionBuilderXML and LaunchHelp.
            var result = DialogService.LaunchExpressionBuilder(this, SelectedText, false);
            // An empty or null result leaves the current text unchanged.
            if (!string.IsNullOrEmpty(result))
            {
                SelectedText = result;
            }
        }

        public ICommand DropDownOpenedVariablesCommand
        {
            get { return m_dropDownOpenedVariablesCommand ?? (m_dropDownOpenedVariablesCommand = new RelayCommand(DropDownOpenedVariablesCommandExecuted)); }
        }
        private void DropDownOpenedVariablesCommandExecuted()
        {
            //whenever the dropdown variable menu opens, refresh it's variable list.
            string variableName = VariableName;
            // Makes the binding re-read Variables, which rebuilds the list; the saved VariableName
            // is set again afterwards so the rebuild cannot leave a different selection behind.
            RaisePropertyChanged("Variables");
            VariableName = variableName;
        }
        #endregion

        #region IExpressionBuilderProvider Members

        /// <summary>
        /// Data merge needed event is for when we are importing steps into another recording and it needs the expression builder to have an expressions
        /// so we can return the aml to contain them, so the expression builder will know from the aml what the expression list items are.
        /// </summary>
        public event EventHandler DataMergeNeeded;
        public string GetExpressionBuilderXML()
        {

            XDocument xml;
            // Coordinator-supplied XML takes precedence, and the BPA or AM resource is used only
            // when it is null or empty.
            if (!string.IsNullOrEmpty(PluginCoordinator.ExpressionBuilderXMLfromAMTB))
            {

                xml = XDocument.Parse(PluginCoordinator.ExpressionBuilderXMLfromAMTB);
            }
            else 
            {
                if (_infoManager.IsBPA)
                {
                      xml = XDocument.Parse(R.ExpressionBuilderBPAXML);
                }
                else
                {
                    xml = XDocument.Parse(R.ExpressionBuilderAMXML);
                }
              
            }

            // Get the list of expression groups from the xml
           
            var expressionGroups = xml.Root.Elements("ExpressionGroup").ToList();

            // Remove all variable/array expression groups
            foreach (var expressionGroup in expressionGroups)
            {
                // Attributes
                if (expressionGroup.Attribute("ID") != null)
                {
                    //Find our 2 variable arrays, so we can remove them for this step
                    var id = expressionGroup.Attribute("ID").Value;
                    // Both InsertVariable and InsertArray groups are removed entirely, groups with
                    // no ID attribute are left alone, and LocalVariables receives one Expression
                    // element per coordinator variable.
                    if (id == "InsertVariable")
                    {
                        expressionGroup.Remove();
                    }
                    else if (id == "InsertArray")
                    {
                        expressionGroup.Remove();
                    }
                    else if (id == "LocalVariables") // Insert our exisitng variables into the tokens
                    {
                        var variables = PluginCoordinator?.VariableList;
                        foreach (var variable in variables ?? Enumerable.Empty<string>())
                        {
                            expressionGroup.Add(new XElement("Expression", variable));
                        }
                    }

                }
            }

            return xml.ToString();
        }

        public void ExecuteExpressionBuilderCommand(string command)
        {
        }

        public void LaunchHelp(string helpTopicString)
        {
            // Defaults to umpty
            var helpTopic = new HelpTopics();
            // Empty or null input keeps the default HelpTopics value. A numeric string such as
            // "42" opens topic id 42 and returns. Any other text is parsed as an enum name, and if
            // parsing fails helpTopic is left at its default.
            if (!string.IsNullOrEmpty(helpTopicString))
            {
                // Check if this is a number (help id)
                if (int.TryParse(helpTopicString, out var helpID))
                {
                    LaunchHelp(helpID);
                    return;
                }

                // If its not an int its a topic (string)
                Enum.TryParse(helpTopicString, out helpTopic);
            }
            // Launch our help service
            LaunchHelp(helpTopic);
        }

        public void EvaluateExpression(string arg, bool onlySyntax)
        {
        }

        public (BelveNex.Constructs.v11.Json.IJsonClient jsonClient, bool isConnected) GetJsonClient(string objectName)
        {
          return (null, false);
        }

        public (string json, List<KeyValuePair<string, string>> exported) LaunchJsonPicker(string jsonObjectName, BelveNex.Constructs.v11.Json.JsonSelectType selectionType, BelveNex.Constructs.v11.Json.JsonPickerMode pickerMode, List<KeyValuePair<string, string>> currentSetValues, System.Windows.Window owner)
        {
            throw new NotSupportedException();
        }


        #endregion


    }
}
