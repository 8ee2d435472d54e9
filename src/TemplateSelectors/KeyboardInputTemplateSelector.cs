/*
 * Chooses the data template for a keyboard step's content from the runtime type of its view model.
 * Four keyboard view model types each map to their own template property. Anything else, including
 * null, keeps NotSupportedTemplate, and exceptions go to ExceptionManager before the current
 * choice is returned.
 */
using System.Windows;
using System.Windows.Controls;
using BelveNex.Recorder.Core.ViewModels.Keyboard;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.TemplateSelectors
{
    public class KeyboardInputTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NotSupportedTemplate { get; set; }
        public DataTemplate KeyboardContentTemplate { get; set; }
        public DataTemplate SpecialKeysContentTemplate { get; set; }
        public DataTemplate HoldKeyContentTemplate { get; set; }
        public DataTemplate ReleaseKeyContentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject Container)
        {
            var template = this.NotSupportedTemplate;
            try
            {
                // The first matching type test wins; an item of none of these types keeps the
                // fallback.
                if (item is KeyboardInputViewModel)
                {
                    template = this.KeyboardContentTemplate;
                }
                else if(item is SpecialKeysContentViewModel)
                {
                    template = this.SpecialKeysContentTemplate;
                }
                else if (item is HoldKeysViewModel)
                {
                    template = this.HoldKeyContentTemplate;
                }
                else if (item is ReleaseKeysViewModel)
                {
                    template = this.ReleaseKeyContentTemplate;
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
