/*
 * Chooses a position step's content template. An item that is the Position namespace's
 * MoveMouseViewModel gets MoveMouseContentTemplate, and every other item, including null, gets
 * NotSupportedTemplate. Exceptions go to ExceptionManager and the template chosen so far is
 * returned.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Recorder.Core.ViewModels.Position;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    public class PositionInteractContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NotSupportedTemplate { get; set; }
        public DataTemplate MoveMouseContentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject Container)
        {
            var template = this.NotSupportedTemplate;
            try
            {
                // This tests the Position namespace's MoveMouseViewModel, not the type of the same
                // name under ControlInteract.
                if (item is MoveMouseViewModel)
                {
                    template = this.MoveMouseContentTemplate;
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
