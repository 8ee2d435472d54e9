using BelveNex.Recorder.Core.Helpers;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace BelveNex.Recorder.Core.ViewModels.Web
{
    /// <summary>
    /// Base content view models for web document (on DocumentNode)
    /// All other web document (on DocumentNode) content view model should be derived from this.
    /// </summary>
    public abstract class WebDocumentContentViewModelBase : WebSessionContentViewModel
    {
        /// <summary>
        /// Parent document node that created this content view model; never null after
        /// construction.
        /// </summary>
        protected WebDocumentViewModel m_WebDocumentViewModel;

        /// <summary>
        /// Base for content editors of a single page element; the owning document view model is
        /// required and a null one throws.
        /// </summary>
        public WebDocumentContentViewModelBase(WebDocumentViewModel webDocumentViewModel, IWebSelector webSelector, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager)
            : base(webSelector, pluginCoordinator, messenger, helpManager)
        {
            m_WebDocumentViewModel = webDocumentViewModel ?? throw new ArgumentNullException("webDocumentViewModel");
        }
    }
}
