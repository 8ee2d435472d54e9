/*
 * Chooses a run step's content template. A RunApplicationViewModel gets
 * RunApplicationContentTemplate, and any other item, including null, gets NotSupportedTemplate. An
 * exception is reported through ExceptionManager and the template chosen beforehand is still
 * returned.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Recorder.Core.ViewModels.Run;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    public class RunContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NotSupportedTemplate { get; set; }
        public DataTemplate RunApplicationContentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject Container)
        {
            // The fallback set here stays in place for null, for an unknown item, and when the
            // test below throws.
            var template = this.NotSupportedTemplate;
            try
            {
                if (item is RunApplicationViewModel)
                {
                    template = this.RunApplicationContentTemplate;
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
