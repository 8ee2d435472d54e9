namespace BelveNex.Recorder.Core.Constructs
{
    /// <summary>
    /// A simple construct that takes the normal values that the task and recorder and stores them.
    /// This way we consolidate our code from initializing different record steps.
    /// </summary>
    public class RecorderConstruct
    {
        /// <summary>
        /// Gets and sets our record ID
        /// </summary>
        public string RecordID { get; set; }

        /// <summary>
        /// Gets and sets our belvenex.task loadad file name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets and sets our AMTBHandle or a.k.a our button handle.
        /// </summary>
        public string AMTBHandle { get; set; }
    }
}
