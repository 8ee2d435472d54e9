namespace BelveNex.Recorder.Core.Constructs
{
    /// <summary>
    /// This class store our most basic recorder step information.
    /// </summary>
    public class RecorderStepConstruct
    {
        /// <summary>
        /// Gets and sets our record ID
        /// </summary>
        public string RecordID { get; set; }

        /// <summary>
        /// Gets and sets our step ID
        /// </summary>
        public string StepID { get; set; }  

        /// <summary>
        /// Gets and sets our step label.
        /// In other words, our version ID.
        /// </summary>
        public string StepLabel { get; set; }

    }
}
