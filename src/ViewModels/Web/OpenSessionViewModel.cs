/*
 * Edits an open-session web step, which holds a single open binder carrying a session name,
 * browser type and URL. Unlike the other session steps, its BuildInputTags returns only that one
 * tuple, with no starting session tags. LoadStep reads the first stored step back into the three
 * properties and records the binder. Validate requires a non-blank URL and updates IsUrlInvalid
 * and ValidationErrors only when their state differs from the new result.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web
{
    using BelveNex.Plugins;
    using BrowserSelenium = BelveNex.Plugins.Dissection.Binders.BrowserSelenium;
    using BelveNex.Plugins.Dissection.Shelob;
    using BelveNex.Recorder.Core.Constructs;
    using BelveNex.Recorder.Core.Extensions;
    using BelveNex.Recorder.Core.GUIContext;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Utilities.v11;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    ///     ViewModel - Web - Open Session
    /// </summary>
    public class OpenSessionViewModel : WebSessionContentViewModel
    {
        #region Fields

        /// <summary>
        /// Validate rejects it when null or whitespace; no format check is made.
        /// </summary>
        private string _webSessionUrl;

        /// <summary>
        /// Set by Validate so that it matches the current result of the URL check.
        /// </summary>
        private bool _isUrlInvalid;

        /// <summary>
        /// The selected Browser.
        /// </summary>
        private BrowserType _selectedBrowser = WebViewModel.SupportedBrowserTypes.First();

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpenSessionViewModel" /> class.
        /// </summary>
        public OpenSessionViewModel(
            IWebSelector webSelector,
            IRecorderPluginCoordinator pluginCoordinator,
            IMessenger messenger,
            IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     Gets the browser list.
        /// </summary>
        /// <value>
        ///     The browser list.
        /// </value>
        public ObservableCollection<KeyValuePair<BrowserType, string>> BrowserList { get; } =
            new ObservableCollection<KeyValuePair<BrowserType, string>>(SupportedBrowserList.ToDictionary(x => x, x => x.GetLabel()));

        /// <summary>
        ///     Selected Browser.
        /// </summary>
        /// <value>The select Browser.</value>
        public BrowserType SelectedBrowser
        {
            get => this._selectedBrowser;

            set
            {
                // Values absent from BrowserList are ignored silently, so the previous selection
                // stays.
                if (this.BrowserList.Any(x => x.Key == value))
                {
                    this._selectedBrowser = value;
                    this.RaisePropertyChanged(true, nameof(this.SelectedBrowser));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the wed session URL.
        /// </summary>
        /// <value>
        ///     The wed session URL.
        /// </value>
        public string WebSessionUrl
        {
            get => this._webSessionUrl;

            set
            {
                this._webSessionUrl = value;
                this.RaisePropertyChanged(true, nameof(this.WebSessionUrl));
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the session URL is invalid.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the session URL is invalid; otherwise, <c>false</c>.
        /// </value>
        public bool IsUrlInvalid
        {
            get => this._isUrlInvalid;

            set
            {
                this._isUrlInvalid = value;
                this.RaisePropertyChanged(false, nameof(this.IsUrlInvalid));
            }
        }

        #endregion Public Properties

        #region Methods

        internal override IEnumerable<(AmlParam amlParam, IDataBinder dataBinder)> BuildInputTags(bool isRuntimeAml)
        {
            // No session tag collection is gathered here; the result holds only this step's own
            // tuple.
            var info = this.PluginCoordinator.WebOpenSessionActivityInfo;
            var context = new ContextStub { Info = info };
            var param = info.CreateParam();

            var binder = (BrowserSelenium.OpenBinder)this.m_IncomingBinders.Keys.FirstOrDefault(b => b is BrowserSelenium.OpenBinder);

            // FinishLoading is set only on freshly created binders; a reused binder keeps the
            // value it was loaded with.
            if (isRuntimeAml || binder == null)
            {
                binder = (BrowserSelenium.OpenBinder)this.CreateBinder(info);
                binder.FinishLoading = true;
            }
            else
            {
                param = this.m_IncomingBinders[binder].StepParam;
            }

            binder.SessionName = this.WebSessionName;
            binder.BrowserType = this.SelectedBrowser;
            // Copied as-is without any check; an empty URL is caught only by Validate.
            binder.Url = this.WebSessionUrl;

            binder.Save(param, context);

            // Always a single-item list.
            return new List<(AmlParam Parameter, IDataBinder Binder)> { (param, binder) };
        }

        internal override void LoadStep(IRecorderPluginCoordinator pluginCoordinator)
        {
            ContextStub context = new ContextStub();

            // Only the first stored step is read, and the session is registered below whether or
            // not any steps exist.
            if (this.m_OriginalSteps.Any())
            {
                AmlParam tagParam = this.m_OriginalSteps[0].Aml.CreateParam();
                ActivityInfo tagInfo = pluginCoordinator.GetActivityInfo(tagParam);
                context.Info = tagInfo;
                IDataBinder tagBinder = this.CreateBinder(tagInfo);

                // If the first step does not yield an open binder, the session name, URL and
                // browser keep their previous values.
                if (tagBinder is BrowserSelenium.OpenBinder openBinder)
                {
                    tagParam.Activity = tagInfo;
                    tagParam.ApplyActivityConstraints();
                    openBinder.Load(tagParam, context);

                    this.WebSessionName = openBinder.SessionName;
                    this.WebSessionUrl = openBinder.Url;
                    // Goes through the SelectedBrowser setter, so a browser missing from
                    // BrowserList leaves the previous selection in place.
                    this.SelectedBrowser = openBinder.BrowserType;

                    this.m_IncomingBinders.Add(
                        openBinder,
                        new TaskStepInfoConstruct
                            {
                                StepParam = tagParam,
                                VersionID = this.m_OriginalSteps[0].VersionId,
                                Enabled = !this.m_OriginalSteps[0].IsDisabled
                            });
                }
            }

            this.WebSelector.AddSession(this);
        }

        internal override bool Validate()
        {
            List<string> errorList = new List<string>();
            Boolean foundError = false;

            // Whitespace-only URLs count as missing.
            if (string.IsNullOrWhiteSpace(this.WebSessionUrl))
            {
                errorList.Add(Resources.Recorder.Recorder.R.SpecifyUrl);
                foundError = true;
            }

            // The flag is written only when it changes, so no notification is raised when the
            // result is unchanged.
            if (this.IsUrlInvalid != foundError)
            {
                this.IsUrlInvalid = foundError;
            }

            // The error collection is replaced only when IsDifferent reports a difference, and is
            // left untouched otherwise.
            if (this.ValidationErrors.IsDifferent(errorList))
            {
                this.ValidationErrors.Clear();
                errorList.ForEach(x => this.ValidationErrors.Add(x));
            }

            // Equals !foundError, because the flag was synchronised with it above.
            return !this.IsUrlInvalid;
        }

        #endregion Methods
    }
}
