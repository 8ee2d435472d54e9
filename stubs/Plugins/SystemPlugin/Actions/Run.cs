// Stand-in for the System plugin's run-application options: what the step does after starting the
// program, and how the program is started.
namespace BelveNex.Plugins.SystemPlugin.Actions.Run
{
    public enum PostRunAction
    {
        HideWhileRunning,
        WaitUntilFinished,
        ContinueRunning,
    }

    public enum ApplicationRunType
    {
        StandardUser,
        Hidden,
        CommandPrompt,
    }
}
