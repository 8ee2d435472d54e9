/*
 * Chooses the outer template for one recorded step in a step list, based on the runtime type of
 * the step's view model. Control interaction, keyboard, position, wait, image, run, comment and
 * several web kinds each have their own template property. Null and unlisted types get
 * UnsupportedStepTemplate. Unlike the content selectors, it reports exceptions through an
 * IExceptionManager resolved from ServiceLocator.Current, so reporting relies on the locator's
 * provider having been set.
 */
using BelveNex.Recorder.Core.ViewModels.Comment;
using BelveNex.Recorder.Core.ViewModels.ControlInteract;
using BelveNex.Recorder.Core.ViewModels.Image;
using BelveNex.Recorder.Core.ViewModels.Keyboard;
using BelveNex.Recorder.Core.ViewModels.Position;
using BelveNex.Recorder.Core.ViewModels.Run;
using BelveNex.Recorder.Core.ViewModels.Wait;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Utilities.v11;
using CommonServiceLocator;

using System.Windows;
using System.Windows.Controls;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    public class StepViewTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        /// <summary>
        /// The template returned for null, for unlisted types, or when a type test throws.
        /// </summary>
        public DataTemplate UnsupportedStepTemplate { get; set; }
        public DataTemplate ControlInteractStepTemplate { get; set; }
        public DataTemplate InputStepTemplate { get; set; }
        public DataTemplate ImageStepTemplate { get; set; }
        public DataTemplate PositionStepTemplate { get; set; }
        public DataTemplate WaitStepTemplate { get; set; }
        public DataTemplate RunStepTemplate { get; set; }
        public DataTemplate CommentStepTemplate { get; set; }
        public DataTemplate WebDocumentStepTemplate { get; set; }
        public DataTemplate OpenSessionStepTemplate { get; set; }
        public DataTemplate WebTabStepTemplate { get; set; }
        public DataTemplate WebBrowserStepTemplate { get; set; }

        #endregion

        #region Overrides

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = this.UnsupportedStepTemplate;
            try
            {
                // Type patterns with discards match only non-null items of that type, so null
                // falls through. Cases are tried top to bottom and the first match wins.
                switch (item)
                {
                    case ControlInteractViewModel _:
                        template = this.ControlInteractStepTemplate;
                        break;
                    case KeyboardViewModel _:
                        template = this.InputStepTemplate;
                        break;
                    case PositionViewModel _:
                        template = this.PositionStepTemplate;
                        break;
                    case WaitViewModel _:
                        template = this.WaitStepTemplate;
                        break;
                    case ImageViewModel _:
                        template = this.ImageStepTemplate;
                        break;
                    case RunViewModel _:
                        template = this.RunStepTemplate;
                        break;
                    case CommentViewModel _:
                        template = this.CommentStepTemplate;
                        break;
                    case WebDocumentViewModel _:
                        template = this.WebDocumentStepTemplate;
                        break; 
                    case WebBrowserViewModel _:
                        template = this.WebBrowserStepTemplate;
                        break;
                    // WebOpenBrowserViewModel maps to OpenSessionStepTemplate, even though the
                    // names differ.
                    case WebOpenBrowserViewModel _:
                        template = this.OpenSessionStepTemplate;
                        break;
                    case WebBrowserTabViewModel _:
                        template = this.WebTabStepTemplate;
                        break;
                }
            }
            catch (System.Exception exc)
            {
                ServiceLocator.Current.GetInstance<IExceptionManager>().HandleException("Belvenex Recorder 2022", exc);
            }
            // May be null if the matching template property was never set.
            return template;
        }

        #endregion
    }
}
