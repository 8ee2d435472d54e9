/*
 * Converts recorder steps to and from AML text. SaveSteps wraps each step view model's markup
 * between a generated Region header and EndRegion footer and writes the result to a file.
 * LoadSteps parses AML with the task reader, unwraps the leading Region and turns its children
 * into view models, merging adjacent recorded steps that share recorder properties. Loading stores
 * the Region and EndRegion version ids and the recording id in fields, and a later SaveSteps on
 * the same instance writes those version ids back. It also posts a window message to a handle
 * given as text, and imports variable and expression builder files, deleting each file once it has
 * been read.
 */
using BelveNex.Plugins;
using BelveNex.Recorder.Core.Helpers.UI;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Comment;
using BelveNex.Recorder.Core.ViewModels.ControlInteract;
using BelveNex.Recorder.Core.ViewModels.Image;
using BelveNex.Recorder.Core.ViewModels.Keyboard;
using BelveNex.Recorder.Core.ViewModels.Position;
using BelveNex.Recorder.Core.ViewModels.Run;
using BelveNex.Recorder.Core.ViewModels.Wait;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Tasks;
using BelveNex.Tasks.Serializers;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;

namespace BelveNex.Recorder.Core.Helpers
{
    public class AmlService : IAmlService
    {
        /// <summary>
        /// Custom message id that SendSignal posts; the receiving window has to check for this same
        /// number.
        /// </summary>
        private const uint WM_SIGNAL = 1341;

        private readonly BelveNex.Recorder.Core.Helpers.UI.IDialogService _dialogService;
        private readonly IFileSystem _fileSystem;
        private readonly IExceptionManager _exceptionManager;
        private readonly IMessenger _messenger;
        private readonly IRecorderPluginCoordinator _pluginCoordinator;
        private readonly IHelpManager _helpManager;
        private readonly IWebSelector _webSelector;
        private readonly IStringManager _stringManager;
        /// <summary>
        /// Both version ids stay null until LoadSteps finds a Region; while they are null,
        /// SaveSteps writes the generated header and footer without an AM_VERSIONID attribute.
        /// </summary>
        private string _RegionVersionID = null;
        private string _EndRegionVersionID = null;
        /// <summary>
        /// Starts as a fresh GUID for each instance and is replaced by a loaded Region's
        /// RecordingId. Only GetRecordingID reads it; SaveSteps uses its own recordingId argument
        /// instead.
        /// </summary>
        private string _RecordingID = Guid.NewGuid().ToString();

        public AmlService(
            BelveNex.Recorder.Core.Helpers.UI.IDialogService dialogService,
            IFileSystem fileSystem,
            IExceptionManager exceptionManager,
            IMessenger messenger,
            IRecorderPluginCoordinator pluginCoordinator, 
            IHelpManager helpManager,
            IWebSelector webSelector,
            IStringManager stringManager)
        {
            // Every dependency is required, so a null argument fails construction at once with
            // ArgumentNullException.
            _dialogService = dialogService ?? throw new ArgumentNullException("dialogService");
            _fileSystem = fileSystem ?? throw new ArgumentNullException("fileSystem");
            _exceptionManager = exceptionManager ?? throw new ArgumentNullException("exceptionManager");
            _messenger = messenger ?? throw new ArgumentNullException("messenger");
            _pluginCoordinator = pluginCoordinator ?? throw new ArgumentNullException("pluginCoordinator");
            _helpManager = helpManager ?? throw new ArgumentNullException("helpManager");
            _webSelector = webSelector ?? throw new ArgumentNullException("webSelector");
            _stringManager = stringManager ?? throw new ArgumentNullException("stringManager");

        }

        #region IAmlService
        /// <summary>
        /// Returns true only when the file was written. It returns false when the save dialog
        /// yields no name, or when anything inside the try throws; such errors go to the exception
        /// manager and do not propagate. A null steps argument still throws.
        /// </summary>
        public bool SaveSteps(IEnumerable<StepViewModelBase> steps, string fileName, string recordingId = null)
        {
            if (steps == null)
            {
                throw new ArgumentNullException("steps");
            }

            // A null or empty name falls back to the save dialog, and an empty answer from the
            // dialog ends the save without writing.
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = this._dialogService.LaunchSaveFileDialog();
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }
            }

            try
            {
                // The header's name is the RecordingName resource filled with the current time in
                // the full date and short time pattern "f".
                string stepXML = BelveNex.Tasks.Region.GenerateAml(string.Format(BelveNex.Resources.Recorder.Recorder.R.RecordingName, DateTime.Now.ToString("f")), true, recordingId);
                // Reapplies the Region version id captured by LoadSteps, so the saved header keeps
                // it.
                if (!string.IsNullOrEmpty(_RegionVersionID))
                    stepXML = AddVersionIDAttribute(stepXML, _RegionVersionID);

                var builder = new StringBuilder(stepXML + Environment.NewLine);
                foreach (var s in steps)
                {
                    // set the RecordID if it has not yet been set
                    if (!string.IsNullOrEmpty(recordingId) && string.IsNullOrEmpty(s.RecorderStepConstruct.RecordID))
                        s.RecorderStepConstruct.RecordID = recordingId;

                    // Steps whose markup is null or empty are skipped, so they drop out of the
                    // saved file entirely.
                    var aml = s.AMLMarkup;

                    if (!string.IsNullOrEmpty(aml))                    
                        builder.AppendLine(aml);                    
                }

                // The footer is generated fresh on every save. LoadSteps has already removed any
                // loaded EndRegion from the steps, so the file ends with exactly this one.
                string endStep = BelveNex.Tasks.EndRegion.GenerateAml(recordingId);

                // add VersionID to the last step if there was one on it when it was loaded
                if (!string.IsNullOrEmpty(_EndRegionVersionID))
                    endStep = AddVersionIDAttribute(endStep, _EndRegionVersionID);

                builder.AppendLine(endStep);



                var xml = builder.ToString();

                // Writes the whole text in one call, replacing any existing file at that path.
                _fileSystem.File.WriteAllText(fileName, xml);

                return true;
            }
            catch (Exception ex)
            {
                // Failures from header generation, XML parsing in AddVersionIDAttribute, step
                // markup or the write itself all end up here.
                this._exceptionManager.HandleException("Belvenex Recorder 2022", ex);
                return false;
            }
        }

        

        /// <summary>
        /// Parses the fragment as a complete XML document, so nodeString must have exactly one root
        /// element. It appends AM_VERSIONID to that root and returns the root's outer XML, with
        /// whitespace preserved. For example, a Region element given versionID "7" comes back with
        /// AM_VERSIONID="7" added.
        /// </summary>
        private string AddVersionIDAttribute(string nodeString, string versionID)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = true;
            xmlDoc.LoadXml(nodeString);
            var xmlNode = xmlDoc.DocumentElement;
            var attribute = xmlNode.OwnerDocument.CreateAttribute("AM_VERSIONID");
            xmlNode.Attributes.Append(attribute);
            attribute.Value = versionID;

            return xmlNode.OuterXml;
        }

        /// <summary>
        /// Returns an empty list for null or empty AML, or when the first parsed step is not a
        /// Region. Otherwise it returns the Region's children converted to view models. Only the
        /// first top-level step is examined, so any steps after it are not loaded.
        /// </summary>
        public IList<StepViewModelBase> LoadSteps(string stepsAml, string recordingId = null)
        {
            var stepsVMs = new List<StepViewModelBase>();
            if (!string.IsNullOrEmpty(stepsAml))
            {
                var steps = new List<IStep>();                
                // The reader is disposed as soon as parsing ends, before any view model is built.
                using (var reader = InvokeCreateTaskReader())
                {
                    steps.AddRange(reader.Read(stepsAml, _pluginCoordinator));
                }

                // The stored ids change only on this path. Loading AML without a leading Region
                // therefore leaves the values from an earlier load in place for the next save.
                if (steps.Count > 0 && steps[0] is BelveNex.Tasks.Region)
                {
                    var region = steps[0] as BelveNex.Tasks.Region;
                    // Store off the loaded RegionVersionID so we can reuse when saving without loosing connection to existing tasks
                    _RegionVersionID = region.VersionId;

                    //We will need the RecordingID so we can set it when saving with a new RecordingID. If we dont set it with new RecordingID then LastStep might not be an EndRegion
                    _RecordingID = region.RecordingId;

                    // Cleared first so that an end version id from an earlier load does not carry
                    // over when the new Region has no EndRegion.
                    _EndRegionVersionID = null;
                    // remove and store off the last EndRegion step so VersionID is retained if different than generated endstep
                    if (region.LastStep is BelveNex.Tasks.EndRegion)
                    {
                        _EndRegionVersionID = region.LastStep.VersionId;
                        // Mutates the parsed Region's own step list, so the EndRegion never
                        // becomes a view model.
                        region.Steps.Remove(region.LastStep);
                    }

                    stepsVMs.AddRange(LoadSteps(region.Steps));                    
                }
            }

            return stepsVMs;
        }

        /// <summary>
        /// Flattens the step tree into one list in document order. A block step adds its own view
        /// model, followed at once by those of its children, recursively. A comment gets a view
        /// model of its own. Any other step is grouped with the following steps for as long as each
        /// one combines with the group's first step. For example, steps A, B and C, where only A
        /// and B share recorder properties, yield two view models: [A,B] and [C].
        /// </summary>
        private IList<StepViewModelBase> LoadSteps(List<IStep> steps)
        {
            var stepsVMs = new List<StepViewModelBase>();
            
            for (int i = 0; i < steps.Count; i++)
            {
                var taskSteps = new List<IStep>();

                var firstStep = steps[i];

                taskSteps.Add(firstStep);

                // Step blocks: If, While, For. Remember index of next step and just render the blocking step
                if (firstStep is IStepBlock sb)
                {
                    // create view in model for this step
                    var vm = CreateStepViewModel(taskSteps);

                    stepsVMs.Add(vm);

                    stepsVMs.AddRange(LoadSteps(sb.Steps));

                    continue;
                }

                if (firstStep is Comment)
                {
                    // create view and model for comment step
                    var vm = CreateStepViewModel(taskSteps);

                    stepsVMs.Add(vm);

                    continue;
                }

                // Each candidate is compared with firstStep, not with the previous step. i
                // advances past every merged step, so the for loop resumes at the first step that
                // was left out.
                while (i + 1 < steps.Count)
                {
                    var secondStep = steps[i + 1];

                    if (IsCombinedRecorderStep(_pluginCoordinator, firstStep, secondStep))
                    {
                        taskSteps.Add(secondStep);
                        i++;
                    }
                    else
                        break;
                }

                // create view in model for this step
                var stepVM = CreateStepViewModel(taskSteps);

                stepsVMs.Add(stepVM);
            }

            return stepsVMs;
        }

        /// <summary>
        /// Returns null, not an empty list, when the file is missing or has zero length. Otherwise
        /// it returns LoadSteps on the whole file text, which also updates the stored ids.
        /// </summary>
        public IList<StepViewModelBase> LoadStepsFromFile(string fileName, string recordingId = null)
        {
            IList<StepViewModelBase> stepsVMs = null;
            var file = _fileSystem.FileInfo.FromFileName(fileName);
            if (file.Exists && file.Length > 0)
            {
                var xml = _fileSystem.File.ReadAllText(fileName);
                stepsVMs = LoadSteps(xml, recordingId);
            }
            return stepsVMs;
        }
        #endregion

        // Virtual so can be overridden for tests to return null
        public virtual StepViewModelBase CreateStepViewModel(IList<IStep> taskSteps)
        {
            StepViewModelBase vm = null;
            // taskSteps must be non-empty. Only its first step decides the view model type, and
            // the whole list is handed to that view model.
            IStep firstStep = taskSteps[0];
                        
            // The first step's AML is parsed into parameters, and its activity info is tested
            // against the coordinator's category lists in a fixed order. The first list that
            // contains it wins, so an activity found in two lists gets the earlier category.
            if (firstStep is ExecutableStep executableStep)
            {
                var param = AmPluginComponent.CreateParam(executableStep.Aml);
                var activityInfo = _pluginCoordinator.GetActivityInfo(param);
                var stepProperKey = param.GetString("AM_RECORDERPROPERTIES");

                #region Recorder
                if (_pluginCoordinator.ControlInteractList.Contains(activityInfo))
                {
                    vm = new ControlInteractViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                }
                #endregion
                #region Image
                else if (_pluginCoordinator.ImageList.Contains(activityInfo))
                {
                    vm = new ImageViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _pluginCoordinator, _messenger, _exceptionManager);
                }
                #endregion
                #region Keyboard
                else if (_pluginCoordinator.KeyboardList.Contains(activityInfo))
                {
                    vm = new KeyboardViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                }
                #endregion
                #region Wait
                else if (_pluginCoordinator.WaitList.Contains(activityInfo))
                {
                    vm = new WaitViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                }
                #endregion
                #region Window
                else if (_pluginCoordinator.PositionList.Contains(activityInfo) || 
                    _pluginCoordinator.WindowFocusActivityInfo == activityInfo && taskSteps.Count > 1)
                {
                    vm = new PositionViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                }
                #endregion
                #region Variables
                else if (_pluginCoordinator.CreateVariableActivityInfo == activityInfo)
                {
                    // A create-variable step is classified by its second step. That step's
                    // activity chooses a web document, web browser or control interaction view
                    // model, and its parameters replace param for the constructor. stepProperKey
                    // was read earlier, so it still comes from the first step. A lone
                    // create-variable step is shown as unsupported.
                    if (taskSteps.Count > 1)
                    {
                        param = AmPluginComponent.CreateParam(((ExecutableStep)taskSteps[1]).Aml);
                        var desiredActivityInfo = _pluginCoordinator.GetActivityInfo(param);

                        if (_pluginCoordinator.WebDocumentList.Contains(desiredActivityInfo))
                        {
                            vm = new WebDocumentViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _webSelector, _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                        }
                        else if (_pluginCoordinator.WebList.Contains(desiredActivityInfo))
                        {
                            vm = new WebBrowserViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _webSelector, _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                        }
                        else
                        {
                            vm = new ControlInteractViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                        }
                    }
                    else
                    {
                        vm = new UnsupportedStepViewModel(taskSteps, _pluginCoordinator, _messenger, _exceptionManager);
                    }
                }
                #endregion
                #region Web
                else if (_pluginCoordinator.WebDocumentList.Contains(activityInfo))
                {
                    vm = new WebDocumentViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _webSelector, _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                }
                else if (_pluginCoordinator.WebList.Contains(activityInfo))
                {
                    // Opening a session and switching tabs get dedicated view models; every other
                    // web activity gets the general browser view model.
                    if (activityInfo == _pluginCoordinator.WebOpenSessionActivityInfo)
                    {
                        vm = new WebOpenBrowserViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _webSelector, _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                    }
                    else if (activityInfo == _pluginCoordinator.WebSwitchTabActivityInfo)
                    {
                        vm = new WebBrowserTabViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _webSelector, _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                    }
                    else {
                        try
                        {
                            vm = new WebBrowserViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _webSelector, _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                        } catch (NotSupportedException e)
                        {
                            _stringManager.GuardedWriteToInternalLog(e.Source, e.ToString());
                            vm = new UnsupportedStepViewModel(taskSteps, _pluginCoordinator, _messenger, _exceptionManager);
                        }


                    }
                }
                #endregion
                #region Run
                else if (_pluginCoordinator.RunList.Contains(activityInfo))
                {
                    vm = new RunViewModel(param, taskSteps.Cast<ExecutableStep>().ToList(), _pluginCoordinator, _messenger, _exceptionManager, _helpManager);
                }
                #endregion
                #region Not Our Steps
                else
                {
                    vm = new UnsupportedStepViewModel(taskSteps, _pluginCoordinator, _messenger, _exceptionManager);
                }
                #endregion

                // Restores onto the new view model the AM_RECORDERPROPERTIES value read from the
                // first step, whichever category was chosen.
                vm?.SetRecordStepConstructFromString(stepProperKey);
            }
            else if (firstStep is Comment comment)
            {
                // Only the first element is used; LoadSteps always passes comments on their own.
                vm = new CommentViewModel(comment, _pluginCoordinator, _messenger, _exceptionManager);
            }
            else
            {
                // Any step that is neither executable nor a comment is shown as unsupported.
                vm = new UnsupportedStepViewModel(taskSteps, _pluginCoordinator, _messenger, _exceptionManager);
            }

            return vm; 
        }

        /// <summary>
        /// Two steps combine only when all of these hold: both are executable, both activity info
        /// types carry an ActivityAttribute with a BinderType, and their AM_RECORDERPROPERTIES
        /// strings are equal by ordinal comparison. The attribute lookup passes inherit false, so
        /// an attribute declared only on a base class does not count. For example, equal keys "abc"
        /// on two bound activities combine; differing keys, or a null second key, do not.
        /// </summary>
        public virtual bool IsCombinedRecorderStep(IRecorderPluginCoordinator coordinator, IStep firstStep, IStep secondStep)
        {
            var toReturn = false;

            if (firstStep == null || secondStep == null || !(firstStep is ExecutableStep) || !(secondStep is ExecutableStep))
                return toReturn;


            #region First Step
            var firstAmlParam = AmPluginComponent.CreateParam(((ExecutableStep)firstStep).Aml);
            var firstActivityInfo = coordinator.GetActivityInfo(firstAmlParam);
            var firstAttribute = (ActivityAttribute)firstActivityInfo.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();

            if (firstAttribute == null || firstAttribute.BinderType == null)
                return false;

            var firstStepProperKey = firstAmlParam.GetString("AM_RECORDERPROPERTIES");
            #endregion

            #region Second Step
            var secondAmlParam = AmPluginComponent.CreateParam(((ExecutableStep)secondStep).Aml);
            var secondActivityInfo = coordinator.GetActivityInfo(secondAmlParam);
            var secondAttribute = (ActivityAttribute)secondActivityInfo.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();

            if (secondAttribute == null || secondAttribute.BinderType == null)
                return false;

            var secondStepProperKey = secondAmlParam.GetString("AM_RECORDERPROPERTIES");
            #endregion

            // A first step with no AM_RECORDERPROPERTIES value was not recorded, so it combines
            // with nothing.
            if (firstStepProperKey != null && firstStepProperKey.Equals(secondStepProperKey))
            {
                toReturn = true;
            }

            return toReturn;
        }

        /// <summary>
        /// Parses the handle string as a decimal Int32 window handle and registers the same string
        /// as a global atom. It then posts WM_SIGNAL with the atom in wParam and the string length
        /// in lParam. For example, "1234" posts to handle 1234 with lParam 4. Null or empty input
        /// does nothing, and non-numeric or out-of-range text throws inside the try and goes to the
        /// exception manager.
        /// </summary>
        public void SendSignal(string AMTBHandle)
        {
            try
            {
                if (!string.IsNullOrEmpty(AMTBHandle))
                {
                    var amtbHandle = new IntPtr(int.Parse(AMTBHandle));

                    string value = AMTBHandle;
                    ushort atom = PInvokeMethods.GlobalAddAtom(value);
                    IntPtr wParam = new IntPtr(atom);
                    IntPtr lParam = new IntPtr(value.Length);

                    // normal Windows message with atom defined constant

                    PInvokeMethods.PostMessage(
                      amtbHandle,
                      WM_SIGNAL,
                      wParam,
                      lParam);
                }
            }
            catch (Exception ex)
            {
                _exceptionManager.HandleException("Belvenex Recorder 2022", ex);
            }
        }

        /// <summary>
        /// Returns the GUID made at construction until LoadSteps reads a Region, and that Region's
        /// RecordingId after.
        /// </summary>
        public string GetRecordingID()
        {
            return _RecordingID;
        }

        #region Internals

        /// <summary>
        /// Virtual so that a subclass can supply another reader; LoadSteps disposes whatever is
        /// returned after each parse.
        /// </summary>
        protected virtual ITaskReader InvokeCreateTaskReader()
        {
            return BelveNex.Tasks.Serializers.TaskSerializer.DefaultReader;
        }

        /// <summary>
        /// Does nothing when the file is absent. Otherwise it reads the file as UTF-16
        /// (Encoding.Unicode) and adds each non-empty line to the coordinator's variable list. The
        /// file is deleted afterwards even if reading fails.
        /// </summary>
        public void LoadVariables(string variableFileName)
        {
            var file = _fileSystem.FileInfo.FromFileName(variableFileName);
            if (file.Exists)
            {
                try
                {
                    var variables = _fileSystem.File.ReadAllText(variableFileName, Encoding.Unicode);
                    if (!string.IsNullOrEmpty(variables))
                    {
                        // The split is on each newline character separately. On Windows, "a\r\nb"
                        // gives a, an empty entry and b, and the check below drops the empty
                        // entry.
                        var varsList = variables.Split(Environment.NewLine.ToCharArray()).ToList();

                        foreach (var v in varsList)
                        {
                            if (!string.IsNullOrEmpty(v))
                            {
                                _pluginCoordinator.AMTBVariableList.Add(v);
                            }
                        }

                    }

                }
                catch (Exception ex)
                {
                    _exceptionManager.HandleException("Belvenex Recorder 2022", ex);
                }
                finally
                {
                    _fileSystem.File.Delete(variableFileName);
                }
            }
        }


        /// <summary>
        /// Stores the whole file text on the coordinator only when the file exists and is
        /// non-empty; otherwise any earlier value is left as it was. Unlike LoadVariables, the
        /// delete in finally runs even when the file does not exist.
        /// </summary>
        public void LoadExpressionBuilderData(string expressionBuilderFileName)
        {
            try
            {
                var file = _fileSystem.FileInfo.FromFileName(expressionBuilderFileName);
                if (file.Exists && file.Length > 0)
                {
                    _pluginCoordinator.ExpressionBuilderXMLfromAMTB = _fileSystem.File.ReadAllText(expressionBuilderFileName);
                }
            }
            catch (Exception ex)
            {
                _exceptionManager.HandleException("Belvenex Recorder 2022", ex);
            }
            finally
            {
                _fileSystem.File.Delete(expressionBuilderFileName);
            }
        }
        #endregion
    }
}
