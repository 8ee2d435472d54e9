using System.Linq;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Activities.Input;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Plugins.Dissection.Bindings;
using BelveNex.Recorder.Core.Extensions;
using BelveNex.Recorder.Core.GUIContext;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Resources.Recorder;

namespace BelveNex.Recorder.Core.ViewModels.Keyboard
{
    /// <summary>
    /// View model for the Special Keys mode of the keyboard action.
    /// </summary>
    public partial class SpecialKeysContentViewModel : KeyboardInputContentViewModelBase
    {
        /// <summary>
        /// None key descriptor.
        /// </summary>
        private static readonly SpecialKeyDescriptor NoneKeyDescriptor = new SpecialKeyDescriptor()
        {
            // The marker name of the none key.
            Key = BelveNex.Plugins.Dissection.SpecialKey.None,

            // The label of the none key.
            Label = Resources.Recorder.Recorder.R.SelectKey
        };
        
        /// <summary>
        /// Stores the special key.
        /// </summary>
        private SpecialKeyDescriptor _specialKey = NoneKeyDescriptor;

        /// <summary>
        /// Holds the indicator as to whether the key is invalid.
        /// </summary>
        private bool _isSpecialKeyInValid;

        /// <summary>
        /// Holds the command to handle when the special key is selected
        /// </summary>
        private RelayCommand<SpecialKeyDescriptor> _specialKeySelectedCommand = null;

        /// <summary>
        /// A collection of keys.
        /// </summary>
        public ObservableCollection<object> Keys { get; } = new ObservableCollection<object>(SendKeystrokesActivity.GetSpecialKeyMenu().Where(x =>
        {
            var v = x as SpecialKeyDescriptor;
            return v == null || v.Key != BelveNex.Plugins.Dissection.SpecialKey.CtrlAltDelete;
        }));

        /// <summary>
        /// Custom constructor for the KeyboardInputViewModel.
        /// </summary>
        public SpecialKeysContentViewModel(
            IRecorderPluginCoordinator pluginCoordinator,
            GalaSoft.MvvmLight.Messaging.IMessenger messenger,
            BelveNex.Utilities.v11.IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
            this.SelectedBaseUnit = BaseControlKeys.Ctrl;
            this.SelectedWindowsSystemKey = WindowsSystemKeys.Backspace;
        }

        /// <summary>
        /// Gets or sets the special key.
        /// </summary>
        public SpecialKeyDescriptor SpecialKey
        {
            get => this._specialKey;
            set
            {
                this._specialKey = value;

                this.RaisePropertyChanged("SpecialKey", true);
            }
        }

        /// <summary>
        /// Gets or sets whether the key is invalid and needs to be filled in
        /// </summary>
        public bool IsSpecialKeyInValid
        {
            get => this._isSpecialKeyInValid;
            set
            {
                this._isSpecialKeyInValid = value;
                this.RaisePropertyChanged(false, "IsSpecialKeyInValid");
            }
        }

        /// <summary>
        /// Gets or sets the raw keystrokes.
        /// </summary>
        public override string Keystrokes
        {
            // The shown markup always comes from the chosen descriptor; with the None entry it is
            // the marker for SpecialKey.None.
            get => SendKeystrokesActivity.GetDefaultMarker(this.SpecialKey.Key);
            set
            {
                BelveNex.Plugins.Dissection.SpecialKey specialKey = value.GetSpecialKeyFromMarkup();

                // Unknown markup and Ctrl+Alt+Delete both fall back to the "select key" entry,
                // which Validate then rejects.
                if (specialKey == BelveNex.Plugins.Dissection.SpecialKey.None || specialKey == BelveNex.Plugins.Dissection.SpecialKey.CtrlAltDelete)
                {
                    this.SpecialKey = NoneKeyDescriptor;
                    return;
                }

                // Menu items can be single keys or categories, so both are flattened into one list
                // to look up the key parsed from markup.
                var selected = Keys
                    .SelectMany<object, SpecialKeyDescriptor>(
                        x =>
                        {
                            var v = x as SpecialKeyDescriptor;
                            if (v != null)
                            {
                                return new[] { v };
                            }
                            else
                            {
                                var c = x as SpecialKeyCategory;
                                if(c != null)
                                {
                                    return c.Keys.ToArray<SpecialKeyDescriptor>();
                                }
                            }

                            return new SpecialKeyDescriptor[0];
                        }).FirstOrDefault(x => x.Key == specialKey);

                // If no entry matches, the None entry is used so SpecialKey is never left null.
                this.SpecialKey = selected ?? NoneKeyDescriptor;
            }
        }

        /// <summary>
        /// Handles when the special key is selected.
        /// </summary>
        /// <returns></returns>
        public ICommand SpecialKeySelectedCommand
        {
            get
            {
                if (this._specialKeySelectedCommand == null)
                {
                    this._specialKeySelectedCommand = new RelayCommand<SpecialKeyDescriptor>(this.SpecialKeySelectedCommandExecuted);
                }

                return this._specialKeySelectedCommand;
            }
        }

        /// <summary>
        /// Upon selecting the special key.
        /// </summary>
        /// <param name="key"></param>
        private void SpecialKeySelectedCommandExecuted(SpecialKeyDescriptor key)
        {
            this.SpecialKey = key;
        }

        /// <summary>
        /// Gets whether or not the view model is valid.
        /// </summary>
        /// <returns></returns>
        internal override bool Validate()
        {
            IsSpecialKeyInValid = false;

            this.ValidationErrors.Clear();

            // Only the None entry fails; a null SpecialKey gives a null Key here and counts as
            // valid.
            IsSpecialKeyInValid = this.SpecialKey?.Key == BelveNex.Plugins.Dissection.SpecialKey.None;

            if (this.IsSpecialKeyInValid)
            {
                this.ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifySpecialKeystroke);
            }

            return !this.IsSpecialKeyInValid;
        }
    }
}
