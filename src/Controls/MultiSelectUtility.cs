/*
 * Builds the fixed list of hold-and-release modifier keys offered in a MultiSelectComboBox, with
 * Shift selected by default.
 */
using BelveNex.Resources.Recorder;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelveNex.Recorder.Core.Controls
{
    public class MultiSelectUtility
    {
        public static ObservableCollection<MultiSelectComboBoxItem> GetHoldReleaseKeys()
        {
            // The ItemValue strings are what SetSelectedItems compares against; display names come
            // from resource labels.
            var holdReleaseKeys = new List<MultiSelectComboBoxItem>() {
                new MultiSelectComboBoxItem { DisplayName = BelveNex.Resources.Recorder.Recorder.R.EnumLabelShift , ItemValue = "SHIFT", IsSelected=true },
                new MultiSelectComboBoxItem { DisplayName = BelveNex.Resources.Recorder.Recorder.R.EnumLabelCtrl , ItemValue = "CTRL"},
                new MultiSelectComboBoxItem { DisplayName = BelveNex.Resources.Recorder.Recorder.R.EnumLabelAltGr , ItemValue = "ALTGR" },
                new MultiSelectComboBoxItem { DisplayName = BelveNex.Resources.Recorder.Recorder.R.EnumLabelAlt , ItemValue = "ALT" },
                new MultiSelectComboBoxItem { DisplayName = BelveNex.Resources.Recorder.Recorder.R.EnumLabelWindowskey , ItemValue = "WINKEY" }
            };

            // Each call makes a new collection of new items, so controls never share items, which
            // matters because SetText writes into each item's Text.
            return new ObservableCollection<MultiSelectComboBoxItem>(holdReleaseKeys);

        }
    }
}
