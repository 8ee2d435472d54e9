/*
 * Step view model for the keyboard action, which offers four modes and keeps the content view
 * model of the current mode in ContentContext. Setting SelectedAction builds a new content view
 * model for the chosen mode, so changing the mode, or setting the same mode again, discards the
 * values entered before. One constructor starts in the plain keys mode. The other picks the mode
 * from the activity of an existing step and then hands the task steps to the content view model
 * that this choice created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins;
using BelveNex.Plugins.Dissection.Binders.Input;
using BelveNex.Recorder.Core.Constructs;
using BelveNex.Recorder.Core.Extensions;
using BelveNex.Recorder.Core.GUIContext;
using BelveNex.Recorder.Core.Helpers;
using GalaSoft.MvvmLight.Messaging;
using BelveNex.Tasks;
using BelveNex.Utilities.v11;

namespace BelveNex.Recorder.Core.ViewModels.Keyboard
{
    /// <summary>
    /// View model for the Keyboard action.
    /// </summary>
    public class KeyboardViewModel : StepViewModelBase
    {
        private readonly IHelpManager _helpManager;

        #region Instance Members

        /// <summary>
        /// Holds the four modes in display order; both constructors fill it.
        /// </summary>
        private readonly List<KeyboardInputAction> m_Actions = new List<KeyboardInputAction>();

        private KeyboardInputAction m_SelectedAction;

        #endregion Instance Members

        /// <summary>
        /// Constructor for the view model.
        /// </summary>
        /// <param name="pluginCoordinator"></param>
        /// <param name="messenger"></param>
        /// <param name="exceptionManager"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public KeyboardViewModel(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, BelveNex.Utilities.v11.IHelpManager helpManager) : base(pluginCoordinator, messenger, exceptionManager)
        {
            // The null check comes before SelectedAction is set because the setter passes
            // _helpManager to each content view model it creates.
            if (helpManager == null)
                throw new ArgumentNullException("helpManager");
            _helpManager = helpManager;

            // Default the actions.
            this.m_Actions.Add(KeyboardInputAction.Keys);
            this.m_Actions.Add(KeyboardInputAction.SpecialKeys);
            this.m_Actions.Add(KeyboardInputAction.HoldKeys);
            this.m_Actions.Add(KeyboardInputAction.ReleaseKeys);

            // Setting the mode here builds the initial KeyboardInputViewModel content.
            this.SelectedAction = KeyboardInputAction.Keys;
        }

        /// <summary>
        /// Constructor for the view model.
        /// </summary>
        /// <param name="aml"></param>
        /// <param name="taskSteps"></param>
        /// <param name="pluginCoordinator"></param>
        /// <param name="messenger"></param>
        /// <param name="exceptionManager"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public KeyboardViewModel(AmlParam aml, List<ExecutableStep> taskSteps, IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IExceptionManager exceptionManager, BelveNex.Utilities.v11.IHelpManager helpManager) : base(pluginCoordinator, messenger, exceptionManager)
        {
            if (helpManager == null)
                throw new ArgumentNullException("helpManager");
            _helpManager = helpManager;

            this.Actions.Clear();

            this.m_Actions.Add(KeyboardInputAction.Keys);
            this.m_Actions.Add(KeyboardInputAction.SpecialKeys);
            this.m_Actions.Add(KeyboardInputAction.HoldKeys);
            this.m_Actions.Add(KeyboardInputAction.ReleaseKeys);

            // The mode is chosen before the task steps are imported at the end of this
            // constructor, because setting SelectedAction replaces ContentContext and would drop
            // anything imported into the earlier content.
            var info = this.PluginCoordinator.GetActivityInfo(aml);
            // The BinderType of the activity's ActivityAttribute decides the mode; inherited
            // attributes are not read. When BinderType matches none of the three branches, this
            // constructor sets no mode.
            var attribute = (ActivityAttribute)info.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault();
            var context = new ContextStub();

            if (attribute.BinderType == typeof(SendKeystrokesBinder))
            {
                // A SendKeystrokesBinder covers two modes, so it is created and loaded here only
                // to inspect its keystrokes.
                var binder = (SendKeystrokesBinder)Activator.CreateInstance(attribute.BinderType);

                binder.Load(aml, context);

                // Markup that IsSpecialKey accepts opens the special keys mode; any other
                // keystrokes open the plain keys mode.
                if (binder.Keystrokes.IsSpecialKey())
                {
                    SelectedAction = KeyboardInputAction.SpecialKeys;
                }
                else
                {
                    SelectedAction = KeyboardInputAction.Keys;
                }
            }
            else if (attribute.BinderType == typeof(HoldKeyBinder))
            {
                SelectedAction = KeyboardInputAction.HoldKeys;
            }
            else if (attribute.BinderType == typeof(ReleaseKeyBinder))
            {
                SelectedAction = KeyboardInputAction.ReleaseKeys;
            }

            // Import the incoming task steps into the content context.
            this.ContentContext.ImportTaskSteps(taskSteps, this.PluginCoordinator);
        }

        #region Properties

        /// <summary>
        /// Gets the available actions.
        /// </summary>
        public List<KeyboardInputAction> Actions
        {
            // Returns the list itself, so a caller that changes it changes the modes offered.
            get { return this.m_Actions; }
        }

        /// <summary>
        /// Gets or sets the selected action.
        /// </summary>
        public KeyboardInputAction SelectedAction
        {
            get { return this.m_SelectedAction; }
            set
            {
                // The switch reads the stored field, so the value is saved before it.
                this.m_SelectedAction = value;

                // Each case builds a fresh content view model from the shared coordinator,
                // messenger and help manager; the previous one is dropped, not reused.
                switch (this.m_SelectedAction)
                {
                    case KeyboardInputAction.Keys:
                        this.ContentContext = new KeyboardInputViewModel(this.PluginCoordinator, this.MessengerInstance, _helpManager);
                        break;

                    case KeyboardInputAction.SpecialKeys:
                        this.ContentContext = new SpecialKeysContentViewModel(this.PluginCoordinator, this.MessengerInstance, _helpManager);
                        break;

                    case KeyboardInputAction.HoldKeys:
                        this.ContentContext = new HoldKeysViewModel(this.PluginCoordinator, this.MessengerInstance, _helpManager);
                        break;

                    case KeyboardInputAction.ReleaseKeys:
                        this.ContentContext = new ReleaseKeysViewModel(this.PluginCoordinator, this.MessengerInstance, _helpManager);
                        break;

                    // A value outside the four modes leaves no content view model at all.
                    default:
                        this.ContentContext = null;
                        break;
                }

                // Raised after ContentContext is replaced, so listeners that react to it already
                // see the new content.
                this.RaisePropertyChanged("SelectedAction", true);
            }
        }

        #endregion Properties
    }
}
