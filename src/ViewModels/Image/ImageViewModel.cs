using BelveNex.Plugins;
using BelveNex.Recorder.Core.Helpers;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.ViewModels.Image
{
    /// <summary>
    /// ViewModel class for image
    /// </summary>
    public class ImageViewModel : StepViewModelBase
    {
        /// <summary>
        /// Constructor for the view model.
        /// </summary>
        /// <param name="pluginCoordinator"></param>
        /// <param name="messenger"></param>
        /// <param name="exceptionManager"></param>
        public ImageViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
        }

        /// <summary>
        /// Constructor for the view model from an existing step.
        /// </summary>
        public ImageViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
        }
    }
}
