// Stand-in for the BelveNex interpreter that runs task steps. Nothing here can verify a licence, so
// it refuses every run for want of one, before any step runs, whatever licence it was handed.
using System;
using BelveNex.Constructs.v11.Licensing;
using BelveNex.Plugins;

namespace BelveNex.Interpreter
{
    public class StepRunner
    {
        public StepRunner(IPluginCoordinator coordinator, LicenseKeyInfo license)
        {
        }

        /// <exception cref="UnauthorizedAccessException">Always: the run is not licensed.</exception>
        public void Run(string aml)
        {
            throw new UnauthorizedAccessException("The run is not licensed: no licence can be verified here.");
        }
    }
}
