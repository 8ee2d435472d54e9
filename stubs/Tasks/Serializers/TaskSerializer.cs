// Stand-in for the BelveNex task serializer: reads task AML (step elements and comments, with
// region lines around recordings) into steps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BelveNex.Plugins;

namespace BelveNex.Tasks.Serializers
{
    public interface ITaskReader : IDisposable
    {
        IEnumerable<IStep> Read(string aml, IPluginCoordinator coordinator);
    }

    public static class TaskSerializer
    {
        public static ITaskReader DefaultReader => new AmlTaskReader();

        private class AmlTaskReader : ITaskReader
        {
            private const string VersionIdMarker = "AM_VERSIONID=";

            public IEnumerable<IStep> Read(string aml, IPluginCoordinator coordinator)
            {
                var steps = new List<IStep>();
                Region region = null;
                foreach (var node in XElement.Parse("<TASK>" + aml + "</TASK>", LoadOptions.PreserveWhitespace).Nodes())
                {
                    IStep step = node switch
                    {
                        XComment comment => ReadComment(comment.Value),
                        XElement { Name.LocalName: Region.Tag } element => new Region
                        {
                            Description = (string)element.Attribute("DESCRIPTION"),
                            RecordingId = (string)element.Attribute("RECORDINGID"),
                            VersionId = (string)element.Attribute("AM_VERSIONID")
                        },
                        XElement { Name.LocalName: EndRegion.Tag } element => new EndRegion
                        {
                            RecordingId = (string)element.Attribute("RECORDINGID"),
                            VersionId = (string)element.Attribute("AM_VERSIONID")
                        },
                        XElement element => new ExecutableStep
                        {
                            Aml = element.ToString(SaveOptions.DisableFormatting),
                            VersionId = (string)element.Attribute("AM_VERSIONID"),
                            IsDisabled = element.Attribute("AM_ENABLED") is XAttribute enabled && !AmlUtilities.BooleanFromString(enabled.Value)
                        },
                        _ => null
                    };
                    if (step == null)
                        continue;

                    (region?.Steps ?? steps).Add(step);
                    if (step is Region opened && region == null)
                    {
                        region = opened;
                    }
                    else if (step is EndRegion)
                    {
                        region = null;
                    }
                }
                return steps;
            }

            private static Comment ReadComment(string body)
            {
                var marker = body.LastIndexOf(VersionIdMarker, StringComparison.Ordinal);
                return new Comment
                {
                    Body = body,
                    VersionId = marker < 0 ? null : body.Substring(marker + VersionIdMarker.Length).Trim()
                };
            }

            public void Dispose()
            {
            }
        }
    }
}
