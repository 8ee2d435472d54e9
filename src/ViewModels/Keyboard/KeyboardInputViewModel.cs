using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Activities.Input;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;

namespace BelveNex.Recorder.Core.ViewModels.Keyboard
{
    /// <summary>
    /// View model for the Keyboard Input action.
    /// </summary>
    public class KeyboardInputViewModel : KeyboardInputContentViewModelBase
    {
        /// <summary>
        /// Stores the keystrokes.
        /// </summary>
        private string m_Keystrokes;

        /// <summary>
        /// Value indicating whether or not the keystrokes are invalid.
        /// </summary>
        private bool m_AreKeystrokesInvalid = false;

        #region Contructor

        /// <summary>
        /// Custom constructor for the KeyboardInputViewModel.
        /// </summary>
        public KeyboardInputViewModel(IRecorderPluginCoordinator pluginCoordinator, GalaSoft.MvvmLight.Messaging.IMessenger messenger, BelveNex.Utilities.v11.IHelpManager helpManager)
            : base(pluginCoordinator, messenger, helpManager)
        {
        }

        #endregion Contructor

        #region Properties

        /// <summary>
        /// Gets or sets the raw keystrokes.
        /// </summary>
        public override string Keystrokes
        {
            get =>  this.m_Keystrokes;
            set
            {
                m_Keystrokes = value;

                this.RaisePropertyChanged("Keystrokes", true);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the keystrokes are invalid.
        /// </summary>
        public bool AreKeystrokesInvalid
        {
            get { return this.m_AreKeystrokesInvalid; }
            set
            {
                this.m_AreKeystrokesInvalid = value;

                this.RaisePropertyChanged("AreKeystrokesInvalid", false);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets whether or not the view model is valid.
        /// </summary>
        /// <returns></returns>
        internal override bool Validate()
        {
            // Reset before the check so the invalid indicator shows a change even when the value
            // stays the same.
            this.AreKeystrokesInvalid = false;

            this.ValidationErrors.Clear();

            // Null, empty and whitespace-only text all count as missing; for example, "   " fails
            // and " a" passes.
            this.AreKeystrokesInvalid = string.IsNullOrWhiteSpace(this.Keystrokes);

            if (this.AreKeystrokesInvalid)
                this.ValidationErrors.Add(Resources.Recorder.Recorder.R.SpecifyKeystrokes);

            return !this.AreKeystrokesInvalid;
        }

        #endregion Methods
    }
}
