/*
 * Edits a step that sends a web session to a URL. LoadStep restores WebSessionName and
 * DestinationUrl from the first original step's NavigateBinder and keeps that binder with its
 * parameter. Validate rejects a blank URL and exposes the result through IsDestinationUrlInvalid.
 * BuildInputTags writes the session name and URL into the reused or newly created binder, then
 * appends it after the session's starting tags.
 */
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using GalaSoft.MvvmLight.Messaging;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    /// <summary>
    /// Represents a navigate to URL step of a web session
    /// </summary>
    public class UrlSetViewModel : WebSessionContentViewModel
    {
        #region Fields

        private string m_DestinationUrl;
        private bool m_IsDestinationUrlInvalid = false;

        #endregion Fields

        public UrlSetViewModel(IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        #region Properties

        public string DestinationUrl
        {
            get { return m_DestinationUrl; }
            set
            {
                m_DestinationUrl = value;
                RaisePropertyChanged(nameof(DestinationUrl), true);
            }
        }

        public bool IsDestinationUrlInvalid
        {
            get { return m_IsDestinationUrlInvalid; }
            set
            {
                m_IsDestinationUrlInvalid = value;
                // Passes false for the dirty flag, unlike DestinationUrl, because this property
                // only drives error display.
                RaisePropertyChanged(nameof(IsDestinationUrlInvalid), false);
            }
        }

        #endregion Properties

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            List<(AmlParam Param, IDataBinder Binder)> tagCollection = GetStartingSessionTagCollection(isRuntimeAml).ToList();

            var info = PluginCoordinator.WebNavigateUrlActivityInfo;
            var context = new ContextStub { Info = info };

            AmlParam param = AmPluginComponent.CreateParam(info);

            NavigateBinder binder;
            // Runtime AML always gets a new binder with the fresh parameter. Otherwise a
            // NavigateBinder loaded earlier is reused together with its stored StepParam.
            if (isRuntimeAml || (binder = m_IncomingBinders.Keys.FirstOrDefault(b => b is NavigateBinder) as NavigateBinder) == null)
            {
                binder = (NavigateBinder)CreateBinder(info);
            }
            else
            {
                param = m_IncomingBinders[binder].StepParam;
            }

            binder.SessionName = WebSessionName;
            // The URL is copied exactly as entered. Nothing here checks it, so only Validate
            // rejects blank values.
            binder.Url = DestinationUrl;

            binder.Save(param, context);
            tagCollection.Add((param, binder));

            return tagCollection;
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            // Only the first original step is used. With none, only the selector registration at
            // the end runs.
            if (m_OriginalSteps.Count > 0)
            {
                var c = new ContextStub();

                var param = AmPluginComponent.CreateParam(m_OriginalSteps[0].Aml);
                var v = pluginCoordinator.GetActivityInfo(param);
                c.Info = v;
                IDataBinder binder = CreateBinder(v);

                if (binder is NavigateBinder b)
                {
                    param.Activity = v;
                    param.ApplyActivityConstraints();

                    b.Load(param, c);

                    WebSessionName = b.SessionName;
                    // Assigning through the properties raises their change notifications, passing
                    // true as the second argument.
                    DestinationUrl = b.Url;

                    m_IncomingBinders.Add(b, new TaskStepInfoConstruct { StepParam = param, VersionID = m_OriginalSteps[0].VersionId, Enabled = !m_OriginalSteps[0].IsDisabled });
                }
            }

            WebSelector.AddSession(this);
        }

        /// <summary>
        /// The flag ends up depending only on the current DestinationUrl. A null, empty or
        /// whitespace value such as "   " sets it, adds SpecifyUrl and returns false. Any non-blank
        /// text passes, because the format is not checked.
        /// </summary>
        internal override bool Validate()
        {
            IsDestinationUrlInvalid = false;
            ValidationErrors.Clear();
            IsDestinationUrlInvalid = string.IsNullOrWhiteSpace(DestinationUrl);

            if (IsDestinationUrlInvalid) { ValidationErrors.Add(global::BelveNex.Resources.Recorder.Recorder.R.SpecifyUrl); }

            return !IsDestinationUrlInvalid;
        }
    }
}
