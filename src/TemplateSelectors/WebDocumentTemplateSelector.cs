using BelveNex.Recorder.Core.ViewModels;
using BelveNex.Recorder.Core.ViewModels.Web;
using BelveNex.Utilities.v11;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    /// <summary>
    /// In charge of the data templates being used for web document steps.
    /// </summary>
    /// <remarks>
    /// This class is needed because which data template needs to be used for a given step 
    /// can only be determined at run-time when the type of the item is available.    
    /// </remarks>
    public class WebDocumentTemplateSelector : DataTemplateSelector {

        public DataTemplate GetValueTemplate { get; set; }
        public DataTemplate SetValueTemplate {get; set; }
        public DataTemplate ClickTemplate { get; set; }
        public DataTemplate CheckboxTemplate { get; set; }
        public DataTemplate TableTemplate { get; set; }
        public DataTemplate SelectItemTemplate { get; set; }
        public DataTemplate NotSupportedTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            // Any item that matches no case below, including null, falls back to the not-supported
            // template.
            DataTemplate toReturn = NotSupportedTemplate;
            try
            {
                switch (item)
                {
                    case GetValueViewModel _: toReturn = GetValueTemplate; break;
                    case SetValueViewModel _: toReturn = SetValueTemplate; break;
                    // The first matching case wins, so if one step view model type derives from
                    // another, the derived type must be listed before its base.
                    case ExtractTableViewModel _: toReturn = TableTemplate; break;
                    case ClickViewModel _: toReturn = ClickTemplate; break;
                    case CheckboxViewModel _: toReturn = CheckboxTemplate; break;
                    case SelectItemViewModel _: toReturn = SelectItemTemplate; break;
                }
            }
            catch (Exception ex)
            {
                // A failure is reported and still yields the fallback template, so the view never
                // gets an exception from template selection.
                ExceptionManager.HandleException("Belvenex Recorder 2022", ex);
            }

            return toReturn;
        }
    }
}
