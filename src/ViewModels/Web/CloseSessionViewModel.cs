/*
 * Edits a close-session web step, which holds a single close binder bound to a session name.
 * LoadStep loads the first stored step, takes the session name from it and records the binder with
 * its parameter, version and enabled flag. BuildInputTags later reuses that binder and parameter
 * unless runtime output is requested, writes the current session name, saves it and appends it
 * after the starting session tags.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web
{
    using BelveNex.Plugins;
    using BrowserSelenium = BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
    using BelveNex.Recorder.Core.Constructs;
    using BelveNex.Recorder.Core.GUIContext;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Utilities.v11;
    using GalaSoft.MvvmLight.Messaging;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///     ViewModel - Web - Close Session
    /// </summary>
    public class CloseSessionViewModel : WebSessionContentViewModel
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="CloseSessionViewModel" /> class.
        /// </summary>
        /// <param name="webSelector">The wed context view model.</param>
        /// <param name="pluginCoordinator">The plugin coordinator.</param>
        /// <param name="messenger">The messenger.</param>
        public CloseSessionViewModel(
            IWebSelector webSelector,
            IRecorderPluginCoordinator pluginCoordinator,
            IMessenger messenger,
            IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        #endregion Constructors

        #region Methods

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            // The close tuple is appended after whatever starting session tags this yields.
            var constructs = this.GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = this.PluginCoordinator.WebCloseSessionActivityInfo;
            var context = new ContextStub { Info = info };
            var param = info.CreateParam();

            // Non-null only when LoadStep recorded a close binder; the type filter means the cast
            // cannot fail.
            var binder =
                (BrowserSelenium.CloseBinder)
                this.m_IncomingBinders.Keys.FirstOrDefault(b => b is BrowserSelenium.CloseBinder);

            // Runtime output and new steps get a fresh binder and param. Otherwise the loaded
            // binder is saved back into the parameter recorded at load time.
            if (isRuntimeAml || binder == null)
            {
                binder = (BrowserSelenium.CloseBinder)this.CreateBinder(info);
            }
            else
            {
                param = this.m_IncomingBinders[binder].StepParam;
            }

            // The session name is the only value this view model writes into the binder.
            binder.SessionName = this.WebSessionName;

            binder.Save(param, context);
            constructs.Add((param, binder));

            return constructs;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // Only the first stored step is read; any later steps are ignored.
            if (this.m_OriginalSteps.Any())
            {
                ContextStub context = new ContextStub();

                AmlParam tagParam = this.m_OriginalSteps[0].Aml.CreateParam();
                ActivityInfo tagInfo = pluginCoordinator.GetActivityInfo(tagParam);
                context.Info = tagInfo;
                IDataBinder tagBinder = this.CreateBinder(tagInfo);

                // If the first step does not yield a close binder, nothing is recorded and
                // WebSessionName keeps its previous value.
                if (tagBinder is BrowserSelenium.CloseBinder closeBinder)
                {
                    tagParam.Activity = tagInfo;
                    tagParam.ApplyActivityConstraints();
                    closeBinder.Load(tagParam, context);

                    this.WebSessionName = closeBinder.SessionName;
                    this.m_IncomingBinders.Add(
                        closeBinder,
                        new TaskStepInfoConstruct
                        {
                            StepParam = tagParam,
                            VersionID = this.m_OriginalSteps[0].VersionId,
                            Enabled = !this.m_OriginalSteps[0].IsDisabled
                        });
                }
            }

            // Unlike the click and get-value steps, the session is registered here even when no
            // steps are stored.
            this.WebSelector.AddSession(this);
        }

        #endregion Methods
    }
}
