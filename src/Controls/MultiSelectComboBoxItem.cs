/*
 * Bindable entry for MultiSelectComboBox that pairs a shown DisplayName with an ItemValue used for
 * matching and an IsSelected flag; each of these three setters raises PropertyChanged.
 */
using System.ComponentModel;

namespace BelveNex.Recorder.Core.Controls
{
    public class MultiSelectComboBoxItem : INotifyPropertyChanged
    {
        private string _displayName;
        private bool _isSelected;
        private object _itemValue;

        /// <summary>
        /// Set by MultiSelectComboBox on each of its items from its joined text, so every item
        /// shows the control's full text from ToString.
        /// </summary>
        public string Text { get; set; }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                NotifyPropertyChanged("DisplayName");
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public object ItemValue
        {
            get => _itemValue;
            set
            {
                _itemValue = value;
                NotifyPropertyChanged("ItemValue");
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Raised on every set, even when the new value equals the old one.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns Text, which stays null until something assigns it, as MultiSelectComboBox does
        /// in SetText; Text raises no PropertyChanged.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
