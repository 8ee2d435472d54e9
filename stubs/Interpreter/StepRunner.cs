// Stand-in for the BelveNex interpreter that runs task steps. It drives no desktop or browser: it
// resolves the activity of each step element through the plugin coordinator, and a step whose
// activity no plugin provides cannot run.
using System;
using System.IO;
using System.Xml;
using BelveNex.Constructs.v11.Licensing;
using BelveNex.Plugins;

namespace BelveNex.Interpreter
{
    public class StepRunner
    {
        private readonly IPluginCoordinator m_Coordinator;

        public StepRunner(IPluginCoordinator coordinator, LicenseKeyInfo license)
        {
            m_Coordinator = coordinator ?? throw new ArgumentNullException(nameof(coordinator));
            License = license;
        }

        public LicenseKeyInfo License { get; }

        /// <summary>
        /// Runs the step elements of the markup in order; comments are not run.
        /// </summary>
        /// <exception cref="InvalidOperationException">A step cannot be run.</exception>
        public void Run(string aml)
        {
            var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, IgnoreComments = true, IgnoreWhitespace = true };
            using (var reader = XmlReader.Create(new StringReader(aml ?? string.Empty), settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    var param = AmPluginComponent.CreateParam(reader.ReadOuterXml());
                    if (m_Coordinator.GetActivityInfo(param) == null)
                        throw new InvalidOperationException($"No plugin provides the activity {param.Name}.");
                }
            }
        }
    }
}
