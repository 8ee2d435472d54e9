using BelveNex.Plugins;

namespace BelveNex.Recorder.Core.Constructs
{
    /// <summary>
    /// This class contains our task step information.
    /// </summary>
    public class TaskStepInfoConstruct
    {
        /// <summary>
        /// Gets and sets our AML param
        /// </summary>
        public AmlParam StepParam { get; set; }

        /// <summary>
        /// Gets and sets our Version ID (i.e. Revision Number).
        /// </summary>
        public string VersionID { get; set; }

        /// <summary>
        /// Gets and sets when our step is enabled or not.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Returns a bool whether this data originated on a versioned task step.
        /// In other words, look to see if this task step came from an existing, saved task.
        /// </summary>
        public bool IsVersioned => !string.IsNullOrEmpty(VersionID);
    }
}
