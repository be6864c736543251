/*
 * Builds a one-window WPF application that plays the host for the Printing module. It has a File
 * menu, a content view that is the active view of the SourceSelector region, and a window whose
 * DataContext is a SamplePrintable. It registers the host's services in a Unity container, sets
 * the static localization provider and initializes PrintingModule. A second File entry resolves
 * the registered view model and calls LaunchPrint with the window's printable, as another module
 * would.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Core.Lib.BaseClass;
using Core.Lib.Interface;
using Core.Lib.Threading;
using Core.Lib.UsageAnalytics;
using Core.Lib.UserControls.MessageWindowServices;
using Core.Lib.Utils;
using HostServices;
using Microsoft.Practices.Prism.Regions;
using Printing;
using Printing.ViewModel;
using Unity;

namespace Example
{
    /// <summary>
    /// The example host: does the host application's part for the Printing module and no more.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF windows and controls need a single-threaded apartment thread, so Main carries
        /// STAThread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Application.Current, and the MainWindow set on it below, are what the Helpers and
            // ThreadUtil stubs read.
            var app = new Application();
            // Kept in a variable because MenuBar adds the module's entries under it, and the
            // LaunchPrint entry is added to it at the end.
            var fileMenu = new MenuItem { Header = "_File" };
            var contentView = new ContentControl
            {
                Content = "A sample document of two pages: File > Print... (Ctrl+P)",
                Margin = new Thickness(20)
            };
            var mainWindow = new Window
            {
                Title = "Printing example",
                Width = 800,
                Height = 600,
                // The content view and the window's content take the printable as their DataContext.
                DataContext = new SamplePrintable(),
                Content = new StackPanel { Children = { new Menu { Items = { fileMenu } }, contentView } }
            };
            // Set before Initialize so that Helpers.MainWindow, which WindowManager and
            // MessageWindowService fall back on, returns this window.
            app.MainWindow = mainWindow;

            // Builds the SourceSelector region with the content view as its active view, in the
            // manager that the container hands out.
            var regionManager = new RegionManager();
            var sourceSelector = new Region(RegionNames.SourceSelector);
            sourceSelector.ActiveViews.Add(contentView);
            regionManager.Regions.Add(sourceSelector);

            // One provider serves both the static FactoryInstanceContainer, which MenuBar reads to
            // translate headers, and the container registration below.
            var localization = new LocalizationProvider();
            FactoryInstanceContainer.Localization = localization;

            var container = new UnityContainer();
            container.RegisterInstance(regionManager);
            // MenuBar puts every entry under fileMenu and adds each input binding it gets to the
            // owner window passed in.
            container.RegisterInstance<IMenuBar>(new MenuBar(fileMenu));
            container.RegisterInstance<IWindowManager>(new WindowManager());
            container.RegisterInstance<ICustomLogger>(Logger.Instance);
            container.RegisterInstance<IUsageAnalyticsCollector>(new UsageAnalyticsCollector());
            container.RegisterInstance<IDispatcherProxy>(new DispatcherProxy());
            container.RegisterInstance<ILocalizationProvider>(localization);
            container.RegisterInstance<IMessageWindowService>(new MessageWindowService());

            // Runs after every registration above, since Initialize resolves the view model from
            // the container and then registers that instance.
            new PrintingModule(container).Initialize();

            // Another module's launch: the same printable, with the template and the note hidden.
            var launchPrint = new MenuItem { Header = "Print through _LaunchPrint..." };
            // Resolved at click time, this gives the instance that PrintingModule registered.
            // Printable is read from the window's DataContext at the moment of the click.
            launchPrint.Click += (sender, e) => container.Resolve<PrintingModuleViewModel>().LaunchPrint(
                new PrintingInvokeArgs
                {
                    Printable = mainWindow.DataContext,
                    PrintWindowTitle = "Sample document",
                    HideTemplateSelection = true,
                    HideFreeComment = true
                });
            // Added after Initialize, so it follows whatever the module put into the File menu.
            fileMenu.Items.Add(launchPrint);

            // Shows the window and runs the dispatcher loop until the application shuts down.
            app.Run(mainWindow);
        }
    }
}
