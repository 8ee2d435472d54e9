/*
 * Chooses a wait step's content template. A WaitDurationViewModel gets WaitDurationContentTemplate
 * and a WaitWindowViewModel gets WaitWindowContentTemplate. Anything else, including null, gets
 * NotSupportedTemplate. Exceptions go to ExceptionManager and the current choice is returned.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Recorder.Core.ViewModels.Wait;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    public class WaitContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NotSupportedTemplate { get; set; }
        public DataTemplate WaitDurationContentTemplate { get; set; }
        public DataTemplate WaitWindowContentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject Container)
        {
            var template = this.NotSupportedTemplate;
            try
            {
                switch (item)
                {
                    // The pattern variables are not read; only the type test decides the template.
                    case WaitDurationViewModel duration:
                    {
                        template = this.WaitDurationContentTemplate;
                        break;
                    }
                    case WaitWindowViewModel windowViewModel:
                        template = this.WaitWindowContentTemplate;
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
