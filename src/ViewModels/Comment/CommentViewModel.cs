using System;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;

namespace BelveNex.Recorder.Core.ViewModels.Comment
{
    /// <summary>
    /// View Model Comments
    /// </summary>
    public class CommentViewModel : StepViewModelBase
    {
        private string _AMLMarkup = string.Empty;

        #region Constructor

        /// <summary>
        /// Comment view model constructor.
        /// </summary>
        /// <param name="pluginCoordinator"></param>
        /// <param name="messenger"></param>
        /// <param name="exceptionManager"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public CommentViewModel(BelveNex.Tasks.Comment commentStep, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager)
            : base(pluginCoordinator, messenger, exceptionManager)
        {
            if (commentStep == null)
                throw new ArgumentNullException("commentStep");

            // The saved form wraps the whole body, recording id included, as a markup comment,
            // so the step is stored but never run.
            _AMLMarkup = $@"<!--" + commentStep.Body + $@"-->";

            try
            {
                // The comment body may hold a RECORDINGID attribute, and it is cut out of the
                // shown text; a body without one is shown whole.
                string template = string.Format($@"RECORDINGID=""");
                int start = commentStep.Body.IndexOf(template);
                int end = start < 0 ? start : commentStep.Body.IndexOf(@"""", start + template.Length);
                // Removes from the character before RECORDINGID=" through the closing quote,
                // taking the space before it too, if there is one. For example, with start 10 and
                // end 25 it removes 17 characters starting at 9.
                this.Comments = $@"""" + (start < 0 ? commentStep.Body : commentStep.Body.Remove(Math.Max(start - 1, 0), (end - Math.Max(start - 1, 0) + 1))) + $@"""";
            }
            catch (Exception)
            { }

        }

        #endregion Constructor

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        public string Comments
        {
            get;
            set;
        }

        /// <summary>
        /// Overrides base the base class to return a special string as the AML.
        /// For comments, this will save the embedded comment AML.
        /// </summary>
        public override string AMLMarkup
        {
            get
            {
                return _AMLMarkup;
            }
        }

        /// <summary>
        /// Comment steps are not run, so the comment AML is returned as is.
        /// </summary>
        public override string RunTimeAMLMarkup
        {
            get { return _AMLMarkup; }
        }

        /// <summary>
        /// We don't run in comment steps.
        /// </summary>
        public override bool ShowRun
        {
            get
            {
                return false;
            }
        }
    }
}
