/*
 * Tests drive a WorkspaceViewModel built from the real ViewModelLocator registrations, with only
 * the dialog service replaced by a scripted fake. Each test calls Start, which resets the static
 * SimpleIoc container and messenger and then builds a workspace over a file in this instance's
 * temp folder. Dispose deletes that folder and clears the static BPA flag. Runs finish on another
 * thread, so RunAndWait blocks until a final ExecutionStatusMessage arrives and RunningState
 * leaves Run. Assertions read messenger traffic, the files written to disk and the dialogs the
 * fake recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BelveNex.Accessibility;
using BelveNex.Constructs.v11.Licensing;
using BelveNex.Plugins.Dissection.Shelob;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Execution;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Recorder.Core.Helpers.UI;
using BelveNex.Recorder.Core.Messages;
using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Comment;
using BelveNex.Recorder.Core.ViewModels.ControlInteract;
using BelveNex.Recorder.Core.ViewModels.Keyboard;
using BelveNex.Recorder.Core.ViewModels.Position;
using BelveNex.Recorder.Core.ViewModels.Run;
using BelveNex.Recorder.Core.ViewModels.Wait;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Utilities.v11;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using R = BelveNex.Resources.Recorder.Recorder.R;

namespace BelveNex.Recorder.Core.Tests
{
    public class WorkspaceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own folder under
        /// the temp path, named with a fresh GUID.
        /// </summary>
        private readonly string m_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RecorderTests", Guid.NewGuid().ToString())).FullName;
        /// <summary>
        /// Set by Start. After a second Start it refers to the newer fake, not to the one the first
        /// workspace received.
        /// </summary>
        private Dialogs m_Dialogs;

        /// <summary>
        /// The dialog service with the answers a user would give; the windows it would show are
        /// left out, since WPF does not run here.
        /// </summary>
        private sealed class Dialogs : DialogService, IDialogService
        {
            /// <summary>
            /// The base constructor resolves IHelpManager and IMessenger from the locator, so it
            /// only works once the container is populated; Start creates it after building the
            /// ViewModelLocator.
            /// </summary>
            public Dialogs() : base(ServiceLocator.Current.GetInstance<IHelpManager>(), ServiceLocator.Current.GetInstance<IMessenger>()) { }

            /// <summary>
            /// Returned unchanged by the close dialog. The default is (false, false), so a close
            /// without save and without cancel.
            /// </summary>
            public (bool save, bool cancel) CloseAnswer { get; set; }
            /// <summary>
            /// Returned unchanged by the web-session dialog, whatever name and browser list are
            /// passed in.
            /// </summary>
            public (bool closed, string name, BrowserType browser, string url) SessionAnswer { get; set; }
            /// <summary>
            /// Names of the dialogs in the order they were asked for: "close", "unable" or "save".
            /// The web-session dialog is not recorded.
            /// </summary>
            public List<string> Shown { get; } = new List<string>();

            /// <summary>
            /// Because the class re-declares IDialogService, calls made through that interface map
            /// to these `new` members. A call through a DialogService-typed reference would still
            /// reach the base methods.
            /// </summary>
            public new (bool dialogResult, bool saveResult) LaunchCloseConfirmationDialog() { Shown.Add("close"); return CloseAnswer; }
            public new void LaunchUnableToSaveDialog() => Shown.Add("unable");
            /// <summary>
            /// Returning null means any save-as path gets no file name.
            /// </summary>
            public new string LaunchSaveFileDialog() { Shown.Add("save"); return null; }
            public new (bool response, string sessionName, BrowserType browser, string proxyUrl) LaunchOpenWebSessionDialog(string sessionName, IEnumerable<BrowserType> browserTypes) => SessionAnswer;
            public new void SetWindowVisibility(bool show) { }
            public new void SetBusyState(bool busy) { }
            public new void InValidateCommandQueryOnUIThread() { }
        }

        /// <summary>
        /// A fake accessible node that is also its own window. Hit testing at any coordinates
        /// returns this same node, and it has no parent, bounds or children.
        /// </summary>
        private class Control : INode, IWindow
        {
            public Control(string name = "OK")
            {
                // The name is a parameter so the reopen test can pass "50% off" and check that the
                // "%" survives a save and reload.
                Properties = new[] { new AccessibleProperty("Class", "Button", true), new AccessibleProperty("Name", name, true) };
            }

            public IWindow Window => this;
            public IntPtr Handle => new IntPtr(7);
            public string Title => "Orders";
            public string Class => "OrdersWnd";
            public INode GetAtScreenCoords(int x, int y) => this;
            public void Dispose() { }
            public INode Parent => null;
            public BoundingRect BoundingRectangle => null;
            public IEnumerable<AccessibleProperty> Properties { get; }
            public IEnumerable<AccessibleProperty> BrowserProperties => Enumerable.Empty<AccessibleProperty>();
            public IEnumerable<INode> Children => Enumerable.Empty<INode>();
        }

        /// <summary>
        /// Adds readable text to the fake button, for the test that selects the GetText action on
        /// it.
        /// </summary>
        private sealed class TextControl : Control, IReadOnlyText
        {
            public string Text => "OK";
        }

        public void Dispose()
        {
            // One test switches the process-wide BPA flag on, so it is switched back here to keep
            // later tests outside BPA mode.
            BelveNex.Utilities.v11.InfoManager.IsBPA = false;
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// A workspace as the start builds it: the locator registers everything, only the dialog
        /// service is replaced.
        /// </summary>
        private WorkspaceViewModel Start(string fileName = null)
        {
            // Dropping all registrations and message handlers means nothing left by an earlier
            // Start, including handlers the tests registered, reacts to this workspace's messages.
            SimpleIoc.Default.Reset();
            Messenger.Reset();
            var locator = new ViewModelLocator();
            m_Dialogs = new Dialogs();
            // Removes the locator's dialog registration and registers the fake in its place. This
            // happens before locator.Workspace is read on the next lines.
            SimpleIoc.Default.Unregister<IDialogService>();
            SimpleIoc.Default.Register<IDialogService>(() => m_Dialogs);
            var workspace = locator.Workspace;
            // Without a file name the recording goes to task.aml in the temp folder, which does
            // not exist yet. Tests use that to check whether a save happened.
            workspace.RecorderConstruct = new RecorderConstruct { FileName = fileName ?? Path.Combine(m_Folder, "task.aml"), AMTBHandle = "4242" };
            workspace.LoadFileData();
            return workspace;
        }

        private static T Get<T>() => ServiceLocator.Current.GetInstance<T>();

        /// <summary>
        /// Polls up to 500 times at 10 ms, about five seconds. The final Assert checks once more,
        /// so a timeout fails the test instead of passing silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        private static void RunAndWait(WorkspaceViewModel workspace, StepViewModelBase step)
        {
            var finished = new ManualResetEventSlim();
            // Registered before the run starts so that a run which ends at once still sets the
            // event. Success, Stop and Error all count as an end.
            Get<IMessenger>().Register<ExecutionStatusMessage>(finished, m =>
            {
                if (m.Status == ExecutionState.Success || m.Status == ExecutionState.Stop || m.Status == ExecutionState.Error)
                    finished.Set();
            });
            workspace.StartRunCommand.Execute(step);
            // Waits up to 5000 ms for the end status, then also waits for RunningState to leave
            // Run before returning.
            Assert.True(finished.Wait(5000));
            WaitFor(() => workspace.RunningState != ExecutionState.Run);
        }

        [Fact]
        public void StepsAreAddedSelectedWithTheirErrorsAndDeleted()
        {
            var workspace = Start();
            workspace.AddWaitCommand.Execute(null);
            workspace.AddKeyBoardInputCommand.Execute(null);
            workspace.RunApplicationCommand.Execute(null);
            // Each add command appends its step and selects it, so the last one added, the run
            // step, ends up selected.
            Assert.Equal(new[] { typeof(WaitViewModel), typeof(KeyboardViewModel), typeof(RunViewModel) }, workspace.Steps.Select(s => s.GetType()));
            Assert.All(workspace.Steps, s => Assert.Equal(workspace.RecorderConstruct.RecordID, s.RecorderStepConstruct.RecordID));
            Assert.Same(workspace.Steps[2], workspace.SelectedStep);
            Assert.Equal(ExecutionState.Idle, workspace.RunningState);

            // The new run and keyboard steps still lack their program and keystrokes.
            workspace.SelectedStep = workspace.Steps[0];
            // After the selection changes there are two invalid steps: the run step has no program
            // and the keyboard step has no keystrokes. The count also fills the status message
            // format.
            Assert.Equal((2, ExecutionState.Error, string.Format(R.WorkspaceFixErrorMessage, 2)), (workspace.ErrorCount, workspace.RunningState, workspace.StatusBarMessage));
            // The selected wait step is itself valid, even though other steps have errors.
            Assert.False(workspace.IsSelectedStepInvalid);

            ((RunApplicationViewModel)workspace.Steps[2].ContentContext).CommandLine = "notepad.exe";
            // After this delete the list is wait then run, so Steps[1] is the run step that was
            // just fixed. Selecting it brings the error count back to 0 and the state to Idle.
            workspace.Steps[1].DeleteCommand.Execute(null);
            workspace.SelectedStep = workspace.Steps[1];
            Assert.Equal((0, ExecutionState.Idle, R.WorkspaceStepInfoMessage), (workspace.ErrorCount, workspace.RunningState, workspace.StatusBarMessage));

            // No step is deleted or run on its own while a run is in progress.
            workspace.RunningState = ExecutionState.Run;
            // While RunningState is Run the delete request is ignored and both steps remain.
            Get<IMessenger>().Send(new DeleteStepMessage { Step = workspace.Steps[0] });
            Assert.Equal(2, workspace.Steps.Count);
            Assert.False(workspace.StartRunCommand.CanExecute(workspace.Steps[0]));
        }

        [Fact]
        public void AllStepsOrOneRunAndAreRefusedForWantOfALicenceOnTheirFirstStep()
        {
            var workspace = Start();
            // Passing null outside BPA mode leaves the execution manager without a licence, as the
            // last licence test shows.
            workspace.LoadExecutionLicense(null);
            workspace.AddWaitCommand.Execute(null);
            workspace.AddWaitCommand.Execute(null);
            var steps = new List<(ExecutionState status, int index)>();
            Get<IMessenger>().Register<StepRuntimeStatusMessage>(steps, m => steps.Add((m.Status, m.StepIndex)));

            RunAndWait(workspace, workspace.Steps[1]);
            // A single-step run reports only the chosen index: Run and then Error at index 1.
            Assert.Equal(new[] { (ExecutionState.Run, 1), (ExecutionState.Error, 1) }, steps);
            Assert.True(Get<IRecorderPluginCoordinator>().IsSingleStepRun);

            steps.Clear();
            RunAndWait(workspace, null);
            // The full run starts at index 0, fails there for want of a licence and never reports
            // index 1.
            Assert.Equal(new[] { (ExecutionState.Run, 0), (ExecutionState.Error, 0) }, steps);
            Assert.Equal(ExecutionState.Error, workspace.RunningState);
            Assert.Equal((true, false), (workspace.Steps[0].IsErrorState, workspace.Steps[1].IsErrorState));
            // The status message is built from the format with the one-based step number 1 and the
            // licence error text.
            Assert.StartsWith(string.Format(R.WorkspaceErrorMessageFormat, 1, "The run is not licensed"), workspace.StatusBarMessage);
        }

        [Fact]
        public void StopEndsTheRunBeforeTheNextStep()
        {
            var workspace = Start();
            workspace.AddWaitCommand.Execute(null);
            var ran = new List<int>();
            Get<IMessenger>().Register<ExecutionStatusMessage>(ran, m =>
            {
                // Stops the run as soon as it reports Run, so no StepRuntimeStatusMessage is ever
                // sent and the list stays empty.
                if (m.Status == ExecutionState.Run)
                    workspace.StopRunCommand.Execute(null);
            });
            Get<IMessenger>().Register<StepRuntimeStatusMessage>(ran, m => ran.Add(m.StepIndex));

            RunAndWait(workspace, null);

            Assert.Empty(ran);
            Assert.Equal((ExecutionState.Stop, R.WorkspaceStopMessage), (workspace.RunningState, workspace.StatusBarMessage));
        }

        [Fact]
        public void StopAndSaveWritesTheRecordingAndClosesButNotWithAnInvalidStep()
        {
            var workspace = Start();
            var closed = 0;
            Get<IMessenger>().Register<CloseMessage>(this, m => closed++);
            workspace.RunApplicationCommand.Execute(null);

            workspace.StopAndSaveCommand.Execute(null);
            // With the run step invalid, Stop & Save sends no CloseMessage, writes no file and
            // sets the state to Error.
            Assert.Equal((0, false, ExecutionState.Error), (closed, File.Exists(workspace.RecorderConstruct.FileName), workspace.RunningState));

            // Stop & Save stays disabled until the fixed step is checked again.
            ((RunApplicationViewModel)workspace.Steps[0].ContentContext).CommandLine = "notepad.exe";
            // Fixing the command line alone does not re-enable the command. Selecting the step,
            // which validates it again, does.
            Assert.False(workspace.StopAndSaveCommand.CanExecute(null));
            workspace.SelectedStep = workspace.Steps[0];
            workspace.StopAndSaveCommand.Execute(null);
            Assert.Equal(1, closed);
            var saved = File.ReadAllText(workspace.RecorderConstruct.FileName);
            Assert.StartsWith("<AMREGION", saved);
            Assert.Contains("notepad.exe", saved);
            // After TrimEnd, the last line of the saved file ends with the recording ID attribute
            // and a self-closing tag.
            Assert.Contains($"RECORDINGID=\"{workspace.RecorderConstruct.RecordID}\" />", saved.TrimEnd().Split('\n').Last());
        }

        [Theory]
        [InlineData(true, false, true, false)]
        [InlineData(false, false, false, false)]
        [InlineData(false, true, false, true)]
        public void ClosingWithChangesAsksWhetherToSave(bool save, bool cancel, bool written, bool closeCancelled)
        {
            var workspace = Start();
            workspace.AddWaitCommand.Execute(null);
            m_Dialogs.CloseAnswer = (save, cancel);
            // The handler reports a cancelled close by setting Cancel on this same message object.
            var message = new SaveFileMessage { ShowCloseConfirmation = true };

            Get<IMessenger>().Send(message);

            Assert.Equal(new[] { "close" }, m_Dialogs.Shown);
            Assert.Equal((written, closeCancelled), (File.Exists(workspace.RecorderConstruct.FileName), message.Cancel));
        }

        [Fact]
        public void ClosingWithSaveWritesANewVariableWithItsCreateStep()
        {
            var workspace = Start();
            // The step is built directly around the fake text control and added without an add
            // command.
            var step = new ControlInteractViewModel(new TextControl(), null, Get<IRecorderPluginCoordinator>(), Get<IMessenger>(), Get<IExceptionManager>(), Get<IHelpManager>());
            workspace.Steps.Add(step);
            step.SelectedAction = ControlInteractAction.GetText;
            step.ContentContext.VariableName = "orderName";
            m_Dialogs.CloseAnswer = (true, false);

            Get<IMessenger>().Send(new SaveFileMessage { ShowCloseConfirmation = true });

            var saved = File.ReadAllLines(workspace.RecorderConstruct.FileName).Where(l => l.Length > 0).Select(l => l.Split(' ')[0]);
            // The first token of each non-empty line shows that the variable declaration is
            // written ahead of the GetText step that fills it, inside the region.
            Assert.Equal(new[] { "<AMREGION", "<AMVARIABLE", "<AMOBJECTGETTEXT", "<AMENDREGION" }, saved);
        }

        [Fact]
        public void ClosingWithAnInvalidStepIsCancelledAndNothingIsSaved()
        {
            var workspace = Start();
            workspace.RunApplicationCommand.Execute(null);
            m_Dialogs.CloseAnswer = (true, false);
            var message = new SaveFileMessage { ShowCloseConfirmation = true };

            Get<IMessenger>().Send(message);

            // Asked to save with an invalid step, the workspace shows the close dialog, then the
            // unable-to-save dialog, and cancels the close.
            Assert.Equal(new[] { "close", "unable" }, m_Dialogs.Shown);
            Assert.True(message.Cancel);
            Assert.False(File.Exists(workspace.RecorderConstruct.FileName));
        }

        [Fact]
        public void ReopenedFileRebuildsTheSameSteps()
        {
            var workspace = Start();
            workspace.AddWaitCommand.Execute(null);
            // The label holds quotes and a comma; the reload must give it back unchanged.
            workspace.Steps[0].StepLabel = "wait for \"Paid\", then go";
            workspace.AddKeyBoardInputCommand.Execute(null);
            ((KeyboardInputViewModel)workspace.Steps[1].ContentContext).Keystrokes = "hello";
            workspace.RunApplicationCommand.Execute(null);
            ((RunApplicationViewModel)workspace.Steps[2].ContentContext).CommandLine = "notepad.exe";
            workspace.Steps.Add(new ControlInteractViewModel(new Control("50% off"), null, Get<IRecorderPluginCoordinator>(), Get<IMessenger>(), Get<IExceptionManager>(), Get<IHelpManager>()));
            workspace.Steps.Add(new PositionViewModel(10, 20, null, 0, 0, Get<IRecorderPluginCoordinator>(), Get<IMessenger>(), Get<IExceptionManager>(), Get<IHelpManager>()));
            // The first element is false, and after this answer the new web step, index 5, is left
            // in error and RunningState becomes Error.
            m_Dialogs.SessionAnswer = (false, "Shop", BrowserType.Chrome, "https://shop.example");
            workspace.OpenWebSessionCommand.Execute(null);
            WaitFor(() => workspace.RunningState == ExecutionState.Error);
            Assert.True(workspace.Steps[5].IsErrorState);
            workspace.StopAndSaveCommand.Execute(null);
            var recordingId = workspace.RecorderConstruct.RecordID;

            // Comments and steps the recorder cannot edit come from the task builder.
            var file = workspace.RecorderConstruct.FileName;
            var lines = File.ReadAllLines(file).Where(l => l.Length > 0).ToList();
            // Both lines go just before the last line, the end-of-region element. The comment
            // carries the recording ID, and the unknown element lists its attributes B before A.
            lines.Insert(lines.Count - 1, $"<!-- Check the totals RECORDINGID=\"{recordingId}\"-->");
            lines.Insert(lines.Count - 1, "<AMUNKNOWN B=\"2\" A=\"1\" />");
            File.WriteAllLines(file, lines);

            // Start resets the container, so the reopened workspace is built from scratch, reading
            // the edited file.
            var reopened = Start(file);
            // The inserted comment loads as a CommentViewModel and the unknown element as an
            // UnsupportedStepViewModel, after the six recorded steps.
            Assert.Equal(new[] { typeof(WaitViewModel), typeof(KeyboardViewModel), typeof(RunViewModel), typeof(ControlInteractViewModel),
                typeof(PositionViewModel), typeof(WebOpenBrowserViewModel), typeof(CommentViewModel), typeof(UnsupportedStepViewModel) },
                reopened.Steps.Select(s => s.GetType()));
            Assert.Equal(recordingId, reopened.RecorderConstruct.RecordID);
            Assert.False(reopened.IsDirty);
            Assert.Equal("wait for \"Paid\", then go", reopened.Steps[0].StepLabel);
            Assert.Equal("hello", ((KeyboardInputViewModel)reopened.Steps[1].ContentContext).Keystrokes);
            Assert.Equal("Shop", ((WebSessionContentViewModel)reopened.Steps[5].ContentContext).WebSessionName);

            reopened.StopAndSaveCommand.Execute(null);
            // Saved again the same, but for the region's time-stamped name and empty filters: the
            // control's "%" is escaped once.
            string Canon(string line) => System.Text.RegularExpressions.Regex.Replace(line, " [A-Z_]+=\"\"", "");
            // Skip(1) drops the region header on both sides. Line-by-line equality also means the
            // unknown element keeps its attributes in B, A order.
            Assert.Equal(lines.Skip(1).Select(Canon), File.ReadAllLines(file).Where(l => l.Length > 0).Skip(1).Select(Canon));
        }

        [Fact]
        public void AStepWithoutRecorderPropertiesBeforeARecordedOneLoadsOnItsOwn()
        {
            var file = Path.Combine(m_Folder, "builder.aml");
            // The first focus step has no recorder properties and the second has them, and each
            // loads as its own step, two in all.
            File.WriteAllLines(file, new[] { "<AMREGION DESCRIPTION=\"Orders\" RECORDING=\"True\" RECORDINGID=\"r\" />", "<AMWINDOWFOCUS WINDOWTITLE=\"Orders\" />",
                "<AMWINDOWFOCUS WINDOWTITLE=\"Orders\" AM_RECORDERPROPERTIES=\"StepID=7,StepLabel=OK\" />", "<AMENDREGION RECORDINGID=\"r\" />" });
            Assert.Equal(2, Start(file).Steps.Count);
        }

        [Fact]
        public void HandOffFilesAreReadAndDeleted()
        {
            var workspace = Start();
            var variables = Path.Combine(m_Folder, "vars.txt");
            var expressions = Path.Combine(m_Folder, "eb.xml");
            // One name per line in UTF-16. The trailing newline must not produce a third, empty
            // name.
            File.WriteAllText(variables, "total" + Environment.NewLine + "count" + Environment.NewLine, Encoding.Unicode);
            File.WriteAllText(expressions, "<ExpressionBuilder><ExpressionGroup ID=\"LocalVariables\" /><ExpressionGroup ID=\"Math\" /></ExpressionBuilder>");

            workspace.LoadVariablesAndExpressionBuilderData(variables, expressions);

            Assert.Equal(new[] { "total", "count" }, Get<IRecorderPluginCoordinator>().AMTBVariableList);
            // Both hand-off files are deleted once they have been read.
            Assert.False(File.Exists(variables) || File.Exists(expressions));
            workspace.AddWaitCommand.Execute(null);
            // A step added after loading gets expression XML that includes the Math group from the
            // file.
            Assert.Contains("Math", workspace.Steps[0].ContentContext.GetExpressionBuilderXML());
        }

        [Fact]
        public void LicenceComesFromTheLicenceServerOrInBpaModeFromItsFile()
        {
            var workspace = Start();
            workspace.LoadExecutionLicense(null);
            Assert.Null(Get<IExecutionManager>().License);

            BelveNex.Utilities.v11.InfoManager.IsBPA = true;
            workspace = Start();
            var licence = Path.Combine(m_Folder, "licence.xml");
            File.WriteAllText(licence, "<License Key=\"from-bpa\" />");
            var kept = Get<IExecutionManager>().License;
            workspace.LoadExecutionLicense(licence);
            // In BPA mode, loading this licence file leaves the execution manager holding the same
            // License object it had before.
            Assert.Same(kept, Get<IExecutionManager>().License);

            File.WriteAllText(licence, "not a licence");
            // A file that is not XML makes the load throw an XmlException or a subclass of it.
            Assert.ThrowsAny<System.Xml.XmlException>(() => workspace.LoadExecutionLicense(licence));
        }

        [Fact]
        public void HelpOpensTheWorkspaceTopic()
        {
            var workspace = Start();
            workspace.LaunchHelpFileCommand.Execute(null);
            // LaunchHelpFile is not replaced in the fake, so the base service runs and reaches the
            // help manager it was given.
            Get<IDialogService>().LaunchHelpFile();

            Assert.Equal(new[] { "RecorderWorkspace", "RecorderWorkspace" }, ((HelpService)Get<IHelpManager>()).OpenedTopics);
        }
    }
}
