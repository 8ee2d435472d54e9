/*
 * Picks the WPF data template that shows a control-interaction step's content, based on the
 * runtime type of the bound view model. Each template is a settable property, normally filled in
 * from XAML. SelectTemplate tests the item against the control-interaction view model types one at
 * a time. An item that matches none of them, including null, gets NotSupportedTemplate. If a test
 * throws, the exception goes to ExceptionManager and the template chosen so far is still returned.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Recorder.Core.ViewModels.ControlInteract;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    public class ControlInteractContentTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        /// <summary>
        /// Fallback for items of no listed type. If it is never set, the selector returns null for
        /// those items.
        /// </summary>
        public DataTemplate NotSupportedTemplate { get; set; }
        public DataTemplate MoveMouseContentTemplate { get; set; }
        public DataTemplate GetTextContentTemplate { get; set; }
        public DataTemplate SetTextContentTemplate { get; set; }
        public DataTemplate SelectListItemContentTemplate { get; set; }
        public DataTemplate SetCheckboxContentTemplate { get; set; }
        public DataTemplate SelectContentTemplate { get; set; }
        public DataTemplate GetItemsContentTemplate { get; set; }
        public DataTemplate GetSelectedTreeItemContentTemplate { get; set; }
        public DataTemplate GetSelectedListItemContentTemplate { get; set; }
        public DataTemplate SelectMenuItemContentTemplate { get; set; }

        #endregion

        #region Overrides

        public override DataTemplate SelectTemplate(object item, DependencyObject Container)
        {
            // Starting from the fallback means null, an unknown type or an exception all end with
            // it.
            var template = this.NotSupportedTemplate;
            try
            {
                // The checks run in this order and the first type test that succeeds wins, so a
                // view model deriving from more than one listed type gets the earlier template.
                if (item is MoveMouseViewModel)
                {
                    template = this.MoveMouseContentTemplate;
                }
                else if (item is GetTextViewModel)
                {
                    template = this.GetTextContentTemplate;
                }
                else if (item is SetTextViewModel)
                {
                    template = this.SetTextContentTemplate;
                }
                else if (item is SelectListItemViewModel)
                {
                    template = this.SelectListItemContentTemplate;
                }
                else if (item is SetCheckboxViewModel)
                {
                    template = this.SetCheckboxContentTemplate;
                }
                else if (item is SelectViewModel)
                {
                    template = this.SelectContentTemplate;
                }
                else if (item is GetItemsViewModel)
                {
                    template = this.GetItemsContentTemplate;
                }
                else if (item is GetSelectedTreeItemViewModel)
                {
                    template = this.GetSelectedTreeItemContentTemplate;
                }
                else if (item is GetSelectedListItemViewModel)
                {
                    template = this.GetSelectedListItemContentTemplate;
                }
                else if (item is SelectMenuItemViewModel)
                {
                    template = this.SelectMenuItemContentTemplate;
                }
            }
            catch (System.Exception exc)
            {
                ExceptionManager.HandleException("Belvenex Recorder 2022", exc);
            }
            // Returns null when the property for the matched type was never assigned.
            return template;
        }

        #endregion
    }
}
