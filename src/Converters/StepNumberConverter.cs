/*
 * Turns a ListViewItem into its 1-based position within its owning ListView, for step numbering;
 * the conversion only works one way.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelveNex.Recorder.Core.Converters
{
    [ValueConversion(typeof(ListViewItem), typeof(int))]
    class StepNumberConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ListViewItem lvi = value as ListViewItem;
            // An item not hosted in a ListView falls through to 0.
            ListView listView = ItemsControl.ItemsControlFromItemContainer(lvi) as ListView;
            if (listView != null)
            {
                // IndexFromContainer counts from 0, so the first row shows 1, and a container it
                // doesn't find gives -1 plus 1, which is 0.
                return listView.ItemContainerGenerator.IndexFromContainer(lvi) + 1;
            }

            return (0);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
