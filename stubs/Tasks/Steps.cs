// Stand-in for the BelveNex task model: the steps of a task as the task builder stores them in
// AML (executable step elements, comments, and the region that wraps a recording).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BelveNex.Tasks
{
    public interface IStep
    {
        string VersionId { get; }
    }

    public interface IStepBlock : IStep
    {
        List<IStep> Steps { get; }
    }

    public class ExecutableStep : IStep
    {
        public string Aml { get; set; }
        public string VersionId { get; set; }
        public bool IsDisabled { get; set; }
    }

    public class Comment : IStep
    {
        public string Body { get; set; }
        public string VersionId { get; set; }
    }

    /// <summary>
    /// A recording: a region line, the recorded steps, and the end-region line as its last step.
    /// </summary>
    public class Region : IStepBlock
    {
        public const string Tag = "AMREGION";

        public string Description { get; set; }
        public string RecordingId { get; set; }
        public string VersionId { get; set; }
        public List<IStep> Steps { get; } = new List<IStep>();
        public IStep LastStep => Steps.LastOrDefault();

        public static string GenerateAml(string description, bool isRecording, string recordingId)
        {
            return new XElement(Tag,
                new XAttribute("DESCRIPTION", description ?? string.Empty),
                new XAttribute("RECORDING", isRecording ? "True" : "False"),
                new XAttribute("RECORDINGID", recordingId ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }
    }

    public class EndRegion : IStep
    {
        public const string Tag = "AMENDREGION";

        public string RecordingId { get; set; }
        public string VersionId { get; set; }

        public static string GenerateAml(string recordingId)
        {
            return new XElement(Tag, new XAttribute("RECORDINGID", recordingId ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
