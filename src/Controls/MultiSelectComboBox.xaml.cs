/*
 * Wraps an inner ComboBox, multiSelectCombo, so that several items can be selected at once. It
 * keeps three things in step: each item's IsSelected flag, the ComboBox text that lists the
 * selected display names, and the read-only SelectedItems collection. Assigning ItemsSource runs
 * OnItemsSourceChanged and DisplayInControl, which hand the list to the inner ComboBox and rebuild
 * the text and the selection. Later changes come from the checkbox handler, the Space key on an
 * item, or SetSelectedItems, and each of these then calls SetText and SetSelectedItemsProperty.
 * OpenDropDownCommand, given Alt+Down, opens the list and focuses its first item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelveNex.Recorder.Core.Controls
{
    public partial class MultiSelectComboBox : UserControl
    {
        /// <summary>
        /// Only replacing the whole collection runs OnItemsSourceChanged; adding to or removing
        /// from the current collection does not refresh the text or SelectedItems.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(ObservableCollection<MultiSelectComboBoxItem>), typeof(MultiSelectComboBox), new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        #region MaxDropDownHeight

        /// <summary>
        /// Height of the dropdown items collection.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(MultiSelectComboBox), new FrameworkPropertyMetadata((PropertyChangedCallback)((d, e) => ((MultiSelectComboBox)d).multiSelectCombo.MaxDropDownHeight = (double)e.NewValue)));

        #endregion MaxDropDownHeight

        #region SelectedItems

        /// <summary>
        /// Registered read-only so only this class can assign SelectedItems; outside code reads or
        /// binds it through SelectedItemsProperty.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedItemsPropertyKey = DependencyProperty.RegisterReadOnly("SelectedItems", typeof(ObservableCollection<MultiSelectComboBoxItem>), typeof(MultiSelectComboBox), new FrameworkPropertyMetadata(OnSelectedItemsChanged));

        public static readonly DependencyProperty SelectedItemsProperty = SelectedItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// Keyboard command to open the dropdown
        /// </summary>
        public static RoutedCommand OpenDropDownCommand = new RoutedCommand();

        #endregion SelectedItems

        #region Properties

        public ObservableCollection<MultiSelectComboBoxItem> ItemsSource
        {
            get => (ObservableCollection<MultiSelectComboBoxItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public double MaxDropDownHeight
        {
            get => (double)GetValue(MaxDropDownHeightProperty);
            set
            {
                // The property's change callback passes the value on to the inner ComboBox, also
                // when a binding or style sets it.
                SetValue(MaxDropDownHeightProperty, value);
            }
        }

        /// <summary>
        /// Read only list of all selected items.
        /// </summary>
        public ObservableCollection<MultiSelectComboBoxItem> SelectedItems
        {
            get => (ObservableCollection<MultiSelectComboBoxItem>)GetValue(SelectedItemsProperty);
            private set => SetValue(SelectedItemsPropertyKey, value);
        }

        #endregion Properties

        #region Constructor

        public MultiSelectComboBox()
        {
            InitializeComponent();
            // OpenDropDownCommand is static, so its Alt+Down gesture is added by the first
            // instance only.
            if (OpenDropDownCommand.InputGestures.Count == 0)
                OpenDropDownCommand.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Alt));
        }

        #endregion Constructor

        #region Private

        /// <summary>
        /// A null ItemsSource empties the inner ComboBox but leaves SelectedItems and the text as
        /// they were.
        /// </summary>
        private void DisplayInControl()
        {
            multiSelectCombo.ItemsSource = ItemsSource;

            if (ItemsSource != null)
            {
                SetSelectedItemsProperty();
                SetText();
            }
        }

        private void SetText()
        {
            // Example: with Shift and Alt selected out of the five hold keys, the text becomes
            // those two display names joined by a comma and a space, in list order.
            multiSelectCombo.Text = string.Join(", ", ItemsSource.Where(i => i.IsSelected).Select(i => i.DisplayName));
            // Each item of this control's own list carries the joined text.
            foreach (var item in ItemsSource)
                item.Text = this.multiSelectCombo.Text;
        }

        /// <summary>
        /// The collection is created once and then cleared and refilled, so bindings keep the same
        /// instance and see change notifications rather than a new value.
        /// </summary>
        private void SetSelectedItemsProperty()
        {
            if (SelectedItems == null)
                SelectedItems = new ObservableCollection<MultiSelectComboBoxItem>();

            SelectedItems.Clear();

            foreach (var item in ItemsSource)
            {
                if (item.IsSelected)
                    SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// Matches each item by ItemValue.Equals against the given values and deselects every item
        /// not found; ItemsSource must be set and each ItemValue non-null. Example: passing CTRL
        /// and ALT against the hold-key list selects those two and clears Shift.
        /// </summary>
        public void SetSelectedItems<T>(List<T> items)
        {
            foreach (var item in ItemsSource)
            {
                item.IsSelected = items.Any(t => item.ItemValue.Equals(t));
            }
            SetText();
            SetSelectedItemsProperty();
        }
        #endregion Private

        #region Events

        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MultiSelectComboBox multiSelectCombo = (MultiSelectComboBox)obj;
            multiSelectCombo.DisplayInControl();
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the text and SelectedItems from the items' current IsSelected flags.
        /// </summary>
        private void CheckBox_Checking(object sender, RoutedEventArgs e)
        {
            SetText();
            SetSelectedItemsProperty();
        }

        /// <summary>
        /// Handle keyboard command to open the dropdown
        /// </summary>
        private void OnOpenDropDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.multiSelectCombo.IsDropDownOpen = true;
            // ContainerFromIndex gives null if the first item's container has not been generated
            // yet, and then focus stays where it was.
            if (this.multiSelectCombo.ItemContainerGenerator.ContainerFromIndex(0) is ComboBoxItem comboboxItem)
            {
                comboboxItem.Focus();
            }
        }

        private void ComboBoxItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                var comboBoxItem = sender as ComboBoxItem;
                if (!(comboBoxItem?.DataContext is MultiSelectComboBoxItem multiSelectComboBoxItem)) return;

                // Space toggles the item directly; marking the event handled keeps the ComboBox
                // from also acting on the key.
                multiSelectComboBoxItem.IsSelected = !multiSelectComboBoxItem.IsSelected;

                SetText();
                SetSelectedItemsProperty();
                e.Handled = true;
            }
        }

        private void ComboBoxItem_Selected(object sender, RoutedEventArgs e)
        {
            //keep keyboard focus on the item the user selected
            ((ComboBoxItem)sender)?.Focus();
        }

        #endregion Events
    }
}
