/*
 * Stands in for imported steps that have no dedicated editor, keeping their AML as it came in and
 * showing a description. Only the type of the first step chooses the path: executable steps are
 * joined into one AML block whose description comes from the resolved activity, and Region or
 * EndRegion steps have their markup generated. Both markup properties return the stored text
 * instead of going through ContentContext.
 */
namespace BelveNex.Recorder.Core.ViewModels
{
    using BelveNex.Plugins;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Tasks;
    using BelveNex.Utilities.v11;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Linq;

    public class UnsupportedStepViewModel : StepViewModelBase
    {
        /// <summary>
        /// Both start empty and stay empty on any path that does not assign them.
        /// </summary>
        string _AMLMarkup = string.Empty;
        string _RunTimeAMLMarkup = string.Empty;

        public UnsupportedStepViewModel(System.Collections.Generic.IList<IStep> taskSteps, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            if (taskSteps == null)
                throw new ArgumentNullException("taskSteps");

            // Any exception, including the one from an empty list at taskSteps[0], is caught and
            // ignored, leaving whatever markup and Description were set before it.
            try
            {

                //Construct the description and our Aml, since we are supporting AM Hosted Plugins
                //and Regions, the task steps can either be ExecutableStep or Region.
                if (taskSteps[0] is ExecutableStep)
                {
                    var steps = taskSteps.OfType<ExecutableStep>().ToList();
                    // Step AML is joined with newlines, and the same text is used for the runtime
                    // markup.
                    _AMLMarkup = string.Join(Environment.NewLine, steps.Select((s) => s.Aml).ToArray());
                    _RunTimeAMLMarkup = string.Join(Environment.NewLine, steps.Select((s) => s.Aml).ToArray());

                    //Build an AmlParam around the Aml we imported.
                    var amlParam = AmPluginComponent.CreateParam(_AMLMarkup);

                    //Attempt to resolve the ActivityInfo.
                    var info = pluginCoordinator.GetActivityInfo(amlParam);

                    // The activity has to be attached before its constraints are applied and
                    // before it builds the description.
                    amlParam.Activity = info;
                    amlParam.ApplyActivityConstraints();

                    Description = info.GetStepDescription(amlParam);

                }
                else if (taskSteps[0] is Region region)
                {
                    Description = region.Description;
                    // For regions only the design-time markup is generated, and the runtime markup
                    // stays empty.
                    _AMLMarkup = Region.GenerateAml(Description, true, region.RecordingId);
                }
                else if (taskSteps[0] is EndRegion)
                {
                    Description = "End Region";
                    _AMLMarkup = EndRegion.GenerateAml((taskSteps[0] as EndRegion).RecordingId);
                }

            }
            catch { }
        }

        public string Description { get; set; }

        /// <summary>
        /// Returns the stored text, so no ContentContext is needed for this step type.
        /// </summary>
        public override string AMLMarkup
        {
            get
            {
                return _AMLMarkup;
            }
        }

        public override string RunTimeAMLMarkup
        {
            get
            {
                return _RunTimeAMLMarkup;
            }
        }
    }
}
