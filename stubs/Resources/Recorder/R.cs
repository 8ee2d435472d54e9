// Stand-in for the BelveNex recorder string table: the recorder's user-visible texts in plain
// English.
namespace BelveNex.Resources.Recorder.Recorder
{
    public static class R
    {
        public static string Application => "application";
        public static string CommonDialogError => "The dialog could not be opened.";
        public static string DisguisedValueMessage => "(disguised value)";
        public static string EnumLabelAlt => "Alt";
        public static string EnumLabelAltGr => "AltGr";
        public static string EnumLabelCtrl => "Ctrl";
        public static string EnumLabelShift => "Shift";
        public static string EnumLabelWindowskey => "Windows key";
        public static string Error => "Error";
        public static string MousePositioningScreen => "Relative to the screen";
        public static string MousePositioningWindowFormat => "Relative to the window \"{0}\"";
        public static string NoKeySpecify => "Select at least one key.";
        public static string RecorderCaption => "BelveNex Recorder";
        public static string RecorderWelcomeScreen => "Welcome to the BelveNex Recorder";
        public static string RecordingName => "Recording {0}";
        public static string SaveChangesQuestion => "Save the changes to the recording?";
        public static string SelectKey => "Select a key";
        public static string SelectValue => "Select a value";
        public static string ShowableError => "The items of the control could not be read.";
        public static string SpecifyCommandLine => "Specify the program to run.";
        public static string SpecifyDataset => "Specify a dataset.";
        public static string SpecifyDelay => "Specify the delay.";
        public static string SpecifyExpression => "Specify an expression.";
        public static string SpecifyIndex => "Specify an index.";
        public static string SpecifyItem => "Specify an item.";
        public static string SpecifyKeystrokes => "Specify the keystrokes.";
        public static string SpecifyName => "Specify a name.";
        public static string SpecifySpecialKeystroke => "Select a special key.";
        public static string SpecifyUrl => "Specify a URL.";
        public static string SpecifyValue => "Specify a value.";
        public static string SpecifyVariable => "Specify a variable.";
        public static string SpecifyWindow => "Specify a window.";
        public static string StopRunQuestion => "Stop the run?";
        public static string TaskFileFilter => "BelveNex tasks (*.task)|*.task|All files (*.*)|*.*";
        public static string UnableToSave => "The recording cannot be saved while steps have errors.";
        public static string WebBrowserTabControlName => "browser tab";
        public static string WebDocumentControlName => "web page element";
        public static string WelcomeMessage15 => "Skip this";
        public static string WelcomeMessage6 => "Don't show this again";
        public static string WorkspaceControl => "control";
        public static string WorkspaceErrorMessageFormat => "Step {0} failed: {1}";
        public static string WorkspaceFixErrorMessage => "Fix the {0} step(s) with errors.";
        public static string WorkspaceInfoMessage => "Record a step with the buttons above.";
        public static string WorkspaceInitializeRunMessage => "Preparing to run...";
        public static string WorkspacePosition => "Position";
        public static string WorkspaceRunMessageFormat => "Running step {0}...";
        public static string WorkspaceStepInfoMessage => "Edit the selected step.";
        public static string WorkspaceStopMessage => "The run was stopped.";
        public static string WorkspaceSuccessMessage => "The run finished successfully.";
    }
}
