/*
 * Base view model for steps that act on a recorded control. It holds the target window's title,
 * class and handle as strings, plus the control's accessible properties. GetItemsViewModel copies
 * these into its binder's window filters and property list.
 */
using BelveNex.Accessibility;
using BelveNex.Recorder.Core.Helpers;
using BelveNex.Utilities.v11;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Windows;

namespace BelveNex.Recorder.Core.ViewModels.ControlInteract
{
    public abstract class ControlInteractContentViewModelBase : StepContentViewModelBase
    {
        protected ControlInteractContentViewModelBase(IRecorderPluginCoordinator pluginCoordinator, IMessenger messenger, IHelpManager helpManager) : base(pluginCoordinator, messenger, helpManager)
        {
        }

        public string WindowTitle { get; set; }

        public string WindowClass { get; set; }

        public string WindowHandle { get; set; }

        public IList<AccessibleProperty> ControlProperties { get; set; }
    }
}
