// Stand-in for the System plugin's run-application binder: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.SystemPlugin.Binders.Run
{
    using BelveNex.Plugins.SystemPlugin.Actions.Run;

    public class RunBinder : GenericBinder
    {
        public string CommandLine { get; set; }

        public string StartupFolder { get; set; }

        public PostRunAction PostRun { get; set; } = PostRunAction.HideWhileRunning;

        public ApplicationRunType RunAs { get; set; } = ApplicationRunType.StandardUser;
    }
}
