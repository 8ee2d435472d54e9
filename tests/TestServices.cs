using BelveNex.Recorder.Core.Helpers;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

// The program's services live in the shared SimpleIoc.Default, as ViewModelLocator registers them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveNex.Recorder.Core.Tests
{
    /// <summary>
    /// The services the step view models look up through the service locator, registered as the
    /// program registers them.
    /// </summary>
    internal static class TestServices
    {
        private static readonly object Gate = new object();

        public static void Register()
        {
            lock (Gate)
            {
                ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
                if (!SimpleIoc.Default.IsRegistered<IInfoManager>())
                    SimpleIoc.Default.Register<IInfoManager, InfoManager>();
            }
        }
    }
}
