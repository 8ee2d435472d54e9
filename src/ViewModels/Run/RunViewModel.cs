/*
 * Step-level view model for running an application. It sets the step label and creates a
 * RunApplicationViewModel as its content, which holds the editable values. The second constructor
 * takes existing AML: it resolves the activity and checks through its ActivityAttribute that the
 * binder type is RunBinder. Only then does it build the content and import the task steps into it.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.SystemPlugin.Binders.Run;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Run
{
    public class RunViewModel : StepViewModelBase
    {
        private readonly IHelpManager _helpManager;
        #region Initialization
        public RunViewModel(IRecorderPluginCoordinator pluginCoordinator, 
                            IMessenger messenger, 
                            IExceptionManager exceptionManager,
                            IHelpManager helpManager) 
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            // The help manager is checked first, so a null value throws ArgumentNullException
            // before the label or content is set.
            this._helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            StepLabel = Resources.Recorder.Recorder.R.Application;
            ContentContext = new RunApplicationViewModel(PluginCoordinator, this.MessengerInstance, _helpManager);
        }

        public RunViewModel(AmlParam aml, 
                            List<ExecutableStep> taskSteps, 
                            IRecorderPluginCoordinator pluginCoordinator, 
                            IMessenger messenger, 
                            IExceptionManager exceptionManager,
                            IHelpManager helpManager) 
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            this._helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            ActivityInfo info = PluginCoordinator.GetActivityInfo(aml);
            ActivityAttribute attr = (ActivityAttribute)info.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();

            //Find the binder for this activity
            RunBinder runBinder = null;

            // For any binder type other than RunBinder, this constructor assigns no ContentContext
            // and imports no task steps.
            if (attr.BinderType == typeof(RunBinder))
            {
                runBinder = (RunBinder)Activator.CreateInstance(attr.BinderType);
                var ctx = new Recorder.Core.GUIContext.ContextStub();
                runBinder.Load(aml, ctx);

                ContentContext = new RunApplicationViewModel(PluginCoordinator, this.MessengerInstance, _helpManager);
                ContentContext.ImportTaskSteps(taskSteps, PluginCoordinator);
            }

        }

        #endregion
    }
}
