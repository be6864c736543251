/*
 * Opens a modal print dialog for whatever is currently printable and registers the File menu
 * entries that start it. Printing runs through the instance ShowPrintWindow, which picks its
 * source either from the window manager or from args passed to LaunchPrint, checks any content
 * selection, then hands a PrintDialogVm to the static ShowPrintWindow that builds and shows the
 * PrintWindow. The _printingInvokeArgs field is shared state between these steps: it is read while
 * the dialog is being set up and cleared once each print attempt ends. A second menu path prints
 * the first active view of the source-selector region directly.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Core.Lib.Interface;
using Core.Lib.Threading;
using Core.Lib.UserControls.MessageWindowServices;
using Core.Lib.UsageAnalytics;
using Core.Lib.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Printing.View;

namespace Printing.ViewModel
{
    public class PrintingModuleViewModel
    {
        private readonly IDispatcherProxy _dispatcherProxy;
        private readonly ILocalizationProvider _localizationProvider;
        private readonly ICustomLogger _logger;
        private readonly IMenuBar _menuBar;
        private readonly IMessageWindowService _messageWindowService;
        private readonly RegionManager _regionManager;
        private readonly IUsageAnalyticsCollector _usageAnalyticsCollector;
        private readonly IWindowManager _windowManager;
        private DelegateCommand<object> _printCommand;
        private DelegateCommand<object> _printFromMenuCommand;
        /// <summary>
        /// Set by LaunchPrint and reset to null in the finally block of ShowPrintWindow, so it
        /// applies to one print attempt only; while null, the window manager supplies the
        /// printable.
        /// </summary>
        private PrintingInvokeArgs _printingInvokeArgs;


        public PrintingModuleViewModel( IMenuBar menuBar, IWindowManager windowManager,
                                        RegionManager regionManager,
                                        ICustomLogger logger, IUsageAnalyticsCollector usageAnalyticsCollector,
                                        IDispatcherProxy dispatcherProxy, ILocalizationProvider localizationProvider,
                                        IMessageWindowService messageWindowService )
        {
            _windowManager = windowManager;
            _regionManager = regionManager;
            _menuBar = menuBar;
            _logger = logger;
            _messageWindowService = messageWindowService;
            _usageAnalyticsCollector = usageAnalyticsCollector;
            _dispatcherProxy = dispatcherProxy;
            _localizationProvider = localizationProvider;
        }

        public string ModuleName { get; set; }

        /// <summary>
        /// ModuleName must be assigned before this call, because RegisterMenuCommands passes it to
        /// both menu entries.
        /// </summary>
        public void Initialize()
        {
            RegisterMenuCommands();
        }

        /// <summary>
        /// A null argument leaves _printingInvokeArgs as it is, which after any completed attempt
        /// is null, so the window manager decides what is printed.
        /// </summary>
        public void LaunchPrint( PrintingInvokeArgs args )
        {
            if ( args != null )
                _printingInvokeArgs = args;
            ShowPrintWindow( Helpers.MainWindow );
        }

        /// <summary>
        /// All three interfaces are cast from the same object. For invoke args, a Printable that is
        /// not an IPrintable becomes null here, so every member of the tuple is null and the caller
        /// shows the no-active-window warning.
        /// </summary>
        private (IPrintable printable, IPrintableContentSelection printableContentSelection
            , IPrintableUserParameters printableUserParameters, string title) GetPrintableSelections()
        {
            var title = string.Empty;
            object printableSource = null;
            if ( _printingInvokeArgs == null )
            {
                printableSource = _windowManager.GetPrintables();
                title = _windowManager.ActiveWindowTitle;
            }
            else
            {
                printableSource = _printingInvokeArgs.Printable as IPrintable;
                title = _printingInvokeArgs.PrintWindowTitle;
            }

            return (printableSource as IPrintable, printableSource as IPrintableContentSelection,
                printableSource as IPrintableUserParameters, title);
        }

        /// <summary>
        /// Returns true when there is no selection or nothing is selected. Otherwise the
        /// selection's own pre-notification decides whether printing goes ahead.
        /// </summary>
        private static bool CanPrintSelection( IPrintableContentSelection selection )
        {
            if ( selection == null )
                return true;
            if ( !selection.HasContentSelection )
                return true;
            return selection.ShowPreNotificationMessage();
        }

        /// <summary>
        /// The progress control is attached whenever a selection object exists, but the
        /// content-selection control only when HasContentSelection is true. Both casts to
        /// UserControl throw if the returned object is some other type.
        /// </summary>
        private static void SetPrintControls( PrintWindow pd, IPrintableContentSelection selection )
        {
            if ( selection == null )
                return;
            if ( selection.HasContentSelection )
                pd.SetPrintContentSelection( (UserControl) selection.GetPrintContentSelection() );
            pd.SetPrintProgressControl( (UserControl) selection.GetPrintProgressControl() );
        }

        /// <summary>
        /// The optional action runs before RefreshView, Title and Owner are set, so it can change
        /// controls that the refresh then picks up. A null owner falls back to the main window, and
        /// ShowDialog blocks until the dialog closes.
        /// </summary>
        private static void ShowPrintWindow( string title, object dataContext, Window owner, Action<PrintWindow> action = null )
        {
            var pd = new PrintWindow {DataContext = dataContext};
            action?.Invoke( pd );
            var ownerWindow = owner ?? Helpers.MainWindow;
            pd.RefreshView();
            pd.Title = title;
            pd.Owner = ownerWindow;
            ownerWindow.Activate();
            pd.ShowDialog();
        }

        /// <summary>
        /// Any exception from choosing, checking or showing the printable is logged rather than
        /// rethrown. The finally block runs on every exit, including the early returns.
        /// </summary>
        private void ShowPrintWindow( Window owner )
        {
            IPrintable printable = null;
            try
            {
                var printableContent = GetPrintableSelections();
                printable = printableContent.printable;
                if ( printable == null )
                {
                    _messageWindowService.ShowDialog( DialogType.Warning, new DialogConfiguration(
                        _localizationProvider.GetTranslation( "NoActiveWindow" ),
                        _localizationProvider.GetTranslation( "PrintingModuleName" ),
                        new Guid( "FF703FEB-31B2-44C2-BC65-12A4A6FF13A3" ) ), owner: owner );
                    return;
                }

                if ( !CanPrintSelection( printableContent.printableContentSelection ) )
                    return;

                _usageAnalyticsCollector.PublishEventData( "PrintingModulePrintButtonPressed",
                    _usageAnalyticsCollector.PropertiesFactory.GetNameProperty( printableContent.title ) );

                var printDialogVm = new PrintDialogVm {PrintableModule = printable};
                printDialogVm.PrintableUserParameters = printableContent.printableUserParameters;
                // The lambda runs inside the static ShowPrintWindow while _printingInvokeArgs is
                // still set. HideNonVisiblePrintingPropertiesFrom depends on this, because the
                // finally block clears the field only after the dialog has closed.
                ShowPrintWindow( printableContent.title, printDialogVm, owner, pd =>
                {
                    HideNonVisiblePrintingPropertiesFrom( pd );
                    SetPrintControls( pd, printableContent.printableContentSelection );
                } );
                // ShowDialog has returned by this point, so the dialog view model's reference to
                // the printable is dropped once printing is finished.
                printDialogVm.PrintableModule = null;
            }
            catch ( Exception e )
            {
                _logger.Error( "Error occurred in printing module " + e );
            }
            finally
            {
                // The printable is disposed only when the caller asked for it through
                // DisposeAfterPrint. Printables that come from the window manager are never
                // disposed here.
                if ( _printingInvokeArgs != null && _printingInvokeArgs.DisposeAfterPrint )
                    ( printable as IDisposable )?.Dispose();
                _printingInvokeArgs = null;
            }
        }

        /// <summary>
        /// The sender is the command parameter. If it is not a Window, the owner becomes null and
        /// the main window is used instead.
        /// </summary>
        private void DoPrintWork( object sender )
        {
            var worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;

            worker.DoWork += DoWork;
            worker.RunWorkerCompleted += WorkerCompleted;
            // Returns straight away. The local functions below are only reached through the
            // worker's events.
            worker.RunWorkerAsync();
            return;


            // Runs on a worker thread and marshals the dialog onto the dispatcher at Send
            // priority, since WPF windows must be created on the UI thread. The handler
            // unsubscribes itself first, so it runs once per worker.
            void DoWork( object s, DoWorkEventArgs args )
            {
                worker.DoWork -= DoWork;
                _dispatcherProxy.Invoke( () => ShowPrintWindow( sender as Window ), DispatcherPriority.Send );
            }


            // Detaches and disposes the worker after its single run, so each print command uses a
            // new BackgroundWorker.
            void WorkerCompleted( object s, RunWorkerCompletedEventArgs args )
            {
                worker.RunWorkerCompleted -= WorkerCompleted;
                worker.Dispose();
                worker = null;
            }
        }

        #region event handlers

        private void OnFileMenuPrint( object o )
        {
            // SingleOrDefault throws if more than one region has this name. A missing region, no
            // active views, or a first view that is not a Control all end in a silent return.
            var printableSource = _regionManager.Regions.SingleOrDefault( r => r.Name == RegionNames.SourceSelector )
                                    ?.ActiveViews
                                    ?.FirstOrDefault() as Control;

            if ( printableSource == null )
                return;

            // A height of zero means the view has not been laid out on screen, so the user gets a
            // warning instead of a dialog.
            if ( printableSource.ActualHeight == 0 )
            {
                _messageWindowService.ShowDialog( DialogType.Warning, new DialogConfiguration(
                    _localizationProvider.GetTranslation( "ActiveWindowIsOutOfView" ),
                    _localizationProvider.GetTranslation( "PrintingModuleName" ),
                    new Guid( "FF703FEB-31B2-44C2-BC65-12A4A6FF1490" ) ), owner: o as Window );
                return;
            }

            var printableModule = printableSource.DataContext as IPrintable;
            if ( printableModule == null )
            {
                _messageWindowService.ShowDialog( DialogType.Warning, new DialogConfiguration(
                    _localizationProvider.GetTranslation( "NoActiveWindow" ),
                    _localizationProvider.GetTranslation( "PrintingModuleName" ),
                    new Guid( "FF703FEB-31B2-44C2-BC65-12A4A6FF136E" ) ), owner: o as Window );
                return;
            }

            var printDialogVm = new PrintDialogVm {PrintableModule = printableModule};
            // This path ignores _printingInvokeArgs and content selections and publishes no
            // analytics event. The dialog title is always the localized module name.
            ShowPrintWindow( _localizationProvider.GetTranslation( "PrintingModuleName" ), printDialogVm, o as Window );
        }

        #endregion

        private void RegisterMenuCommands()
        {
            _printFromMenuCommand = new DelegateCommand<object>( OnFileMenuPrint );
            _printFromMenuCommand.IsActive = true;
            _printCommand = new DelegateCommand<object>( DoPrintWork );

            _printCommand.IsActive = true;

            // The keyboard-bound entry: Ctrl+P runs the same background-worker command as the menu
            // item.
            _menuBar.Add( ModuleName, "ModulePrintingViewRegion", _printCommand,
                new InputBinding( _printCommand, new KeyGesture( Key.P, ModifierKeys.Control ) ),
                Core.Lib.Interface.MenubarCategory.File, Helpers.MainWindow, PrintingConstants.PrintingModuleVersion );

            // The second entry has no input binding and runs OnFileMenuPrint directly on the
            // calling thread.
            _menuBar.Add( ModuleName, LocalizationConstants.PrintSubMenuHeader,
                _printFromMenuCommand, null, Core.Lib.Interface.MenubarCategory.File, Helpers.MainWindow,
                PrintingConstants.PrintingModuleVersion );
        }

        /// <summary>
        /// Without invoke args, every control stays visible. Hidden rather than Collapsed keeps the
        /// space that the hidden labels and inputs take up in the layout.
        /// </summary>
        private void HideNonVisiblePrintingPropertiesFrom( PrintWindow pd )
        {
            if ( _printingInvokeArgs == null )
            {
                return;
            }

            if ( _printingInvokeArgs.HideTemplateSelection )
            {
                pd.lblPrintTemplate.Visibility = Visibility.Hidden;
                pd.cmbTemplates.Visibility = Visibility.Hidden;
            }

            if ( _printingInvokeArgs.HideFreeComment )
            {
                pd.lblCustomNote.Visibility = Visibility.Hidden;
                pd.txtCustomNote.Visibility = Visibility.Hidden;
            }
        }
    }
}
