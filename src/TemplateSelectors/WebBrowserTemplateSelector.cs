/*
 * Chooses the content template for a web-browser step from the runtime type of its view model.
 * Session open and close, URL get and set, back, forward, reload, new tab and web tab each map to
 * one template property. The switch has an explicit default, so any other item, including null,
 * ends with NotSupportedTemplate. Exceptions go to ExceptionManager and the chosen template is
 * returned.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Recorder.Core.ViewModels.Web.Tabs;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    public class WebBrowserTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        public DataTemplate CloseSessionTemplate { get; set; }
        public DataTemplate GetUrlTemplate { get; set; }
        public DataTemplate SetUrlTemplate { get; set; }
        public DataTemplate NavigateBackTemplate { get; set; }
        public DataTemplate NavigateForwardTemplate { get; set; }
        public DataTemplate NavigateReloadTemplate { get; set; }
        public DataTemplate NewTabTemplate { get; set; }
        public DataTemplate OpenSessionTemplate { get; set; }
        public DataTemplate WebTabTemplate { get; set; }
        /// <summary>
        /// Although declared last, this is both the starting value and the default case's result.
        /// </summary>
        public DataTemplate NotSupportedTemplate { get; set; }
        #endregion

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = this.NotSupportedTemplate;
            try
            {
                // Cases are tried in order and the first matching type wins. A null item matches
                // no type pattern and reaches the default case.
                switch (item)
                {
                    case CloseSessionViewModel _:
                        template = this.CloseSessionTemplate;
                        break;
                    case NavigateBackViewModel _:
                        template = this.NavigateBackTemplate;
                        break;
                    case NavigateForwardViewModel _:
                        template = this.NavigateForwardTemplate;
                        break;
                    case NavigateReloadViewModel _:
                        template = this.NavigateReloadTemplate;
                        break;
                    case NewTabViewModel _:
                        template = this.NewTabTemplate;
                        break;
                    // The word order is swapped between names: UrlGetViewModel maps to
                    // GetUrlTemplate and UrlSetViewModel to SetUrlTemplate.
                    case UrlGetViewModel _:
                        template = this.GetUrlTemplate;
                        break;
                    case UrlSetViewModel _:
                        template = this.SetUrlTemplate;
                        break;
                    case OpenSessionViewModel _:
                        template = this.OpenSessionTemplate;
                        break;
                    case WebTabViewModel _:
                        template = this.WebTabTemplate;
                        break;
                    default:
                        template = this.NotSupportedTemplate;
                        break;
                }
            }
            catch (System.Exception exc)
            {
                ExceptionManager.HandleException("Belvenex Recorder 2022", exc);
            }
            return template;
        }
    }
}
