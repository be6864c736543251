using Microsoft.Practices.Prism.Modularity;
using Printing.ViewModel;
using Unity;

namespace Printing
{
    /// <summary>
    /// The module class that the host creates with its container and initializes.
    /// </summary>
    public class PrintingModule : IModule
    {
        private readonly IUnityContainer _container;

        public PrintingModule( IUnityContainer container )
        {
            _container = container;
        }

        public void Initialize()
        {
            // The host's registered services fill the view model's constructor; the instance is
            // registered so that other modules can resolve it and call LaunchPrint.
            var printingModuleViewModel = _container.Resolve<PrintingModuleViewModel>();
            printingModuleViewModel.ModuleName = "Printing";
            printingModuleViewModel.Initialize();
            _container.RegisterInstance( printingModuleViewModel );
        }
    }
}
