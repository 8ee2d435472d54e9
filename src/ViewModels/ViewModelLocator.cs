/*
 * Registers the application's services and view models in the MvvmLight SimpleIoc container and
 * points CommonServiceLocator at it. Creating the locator therefore has to happen before any code
 * calls ServiceLocator.Current. Workspace hands out the container's WorkspaceViewModel.
 */
namespace BelveNex.Recorder.Core.ViewModels
{
    using BelveNex.Licensing;
    using BelveNex.Recorder.Core.Execution;
    using BelveNex.Recorder.Core.Helpers;
    using BelveNex.Recorder.Core.Helpers.UI;
    using BelveNex.Utilities.v11;
    using CommonServiceLocator;
    using GalaSoft.MvvmLight.Ioc;

    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            //Register ServiceLocator with GalaSoft IoC
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<WorkspaceViewModel>();
            // A factory registration that always returns the shared Messenger.Default, so every
            // consumer uses the same message bus.
            SimpleIoc.Default.Register<IMessenger>(() => Messenger.Default);
            SimpleIoc.Default.Register<IDialogService, DialogService>();
            SimpleIoc.Default.Register<IAmlService, AmlService>();
            SimpleIoc.Default.Register<System.IO.Abstractions.IFileSystem, System.IO.Abstractions.FileSystem>();
            SimpleIoc.Default.Register<IExceptionManager, ExceptionService>();
            SimpleIoc.Default.Register<IExecutionManager, ExecutionManager>();
            SimpleIoc.Default.Register<IRecorderPluginCoordinator, RecorderPluginCoordinator>();
            SimpleIoc.Default.Register<IHelpManager, HelpService>();
            SimpleIoc.Default.Register<IInfoManager, Helpers.InfoManager>();
            SimpleIoc.Default.Register<IControlSelector, ControlSelector>();
            SimpleIoc.Default.Register<IPositionSelector, PositionSelector>();
            SimpleIoc.Default.Register<IWebSelector, WebSelector>();
            SimpleIoc.Default.Register<IStringManager, StringService>(); //Inject our string manager
            SimpleIoc.Default.Register<ILicensingManager, LicensingManagerCOMWrapper>();
        }

        public WorkspaceViewModel Workspace
        {
            // SimpleIoc keeps one default instance per registration, so each read returns the same
            // WorkspaceViewModel.
            get { return ServiceLocator.Current.GetInstance<WorkspaceViewModel>(); }
        }

        public static void Cleanup()
        {
        }
    }
}
