// Stand-ins for the host application's services that PrintingModuleViewModel is handed, for the example
// host: plain WPF implementations of the Core.Lib interfaces. The host's logger is Core.Lib.BaseClass.Logger.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Core.Lib.Interface;
using Core.Lib.Threading;
using Core.Lib.UsageAnalytics;
using Core.Lib.UserControls.MessageWindowServices;
using Core.Lib.Utils;
using Core.Utils;

namespace HostServices
{
    /// <summary>Stands in for the host's menu bar: every entry goes under the host's File menu.</summary>
    public class MenuBar : IMenuBar
    {
        private readonly MenuItem _fileMenu;

        public MenuBar(MenuItem fileMenu)
        {
            _fileMenu = fileMenu;
        }

        public void Add(string moduleName, string header, ICommand command, InputBinding inputBinding,
            MenubarCategory category, Window owner, string moduleVersion)
        {
            _fileMenu.Items.Add(new MenuItem
            {
                Header = FactoryInstanceContainer.Localization.GetTranslation(header),
                Command = command,
                CommandParameter = owner,
                InputGestureText = (inputBinding?.Gesture as KeyGesture)?.GetDisplayStringForCulture(CultureInfo.CurrentCulture)
            });
            if (inputBinding != null)
                owner.InputBindings.Add(inputBinding);
        }
    }

    /// <summary>Stands in for the host's window manager: the main window is the active one.</summary>
    public class WindowManager : IWindowManager
    {
        public string ActiveWindowTitle => Helpers.MainWindow?.Title;

        public object GetPrintables() => (Helpers.MainWindow?.Content as FrameworkElement)?.DataContext;
    }

    /// <summary>Stands in for the host's message windows: a warning message box.</summary>
    public class MessageWindowService : IMessageWindowService
    {
        public void ShowDialog(DialogType type, DialogConfiguration configuration, Window owner = null)
        {
            MessageBox.Show(owner ?? Helpers.MainWindow, configuration.Message, configuration.Caption,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>Stands in for the host's dispatcher proxy: the application's dispatcher.</summary>
    public class DispatcherProxy : IDispatcherProxy
    {
        public void Invoke(Action action, DispatcherPriority priority) => ThreadUtil.ExecuteInUiThread(action, priority);
    }

    /// <summary>Stands in for the host's usage analytics: events go to the trace.</summary>
    public class UsageAnalyticsCollector : IUsageAnalyticsCollector
    {
        public UsageAnalyticsPropertiesFactory PropertiesFactory { get; } = new UsageAnalyticsPropertiesFactory();

        public void PublishEventData(string eventName, KeyValuePair<string, string> property) =>
            Trace.TraceInformation("{0} {1}={2}", eventName, property.Key, property.Value);
    }

    /// <summary>Stands in for the host's translations: English texts, else the key itself.</summary>
    public class LocalizationProvider : ILocalizationProvider
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "ModulePrintingViewRegion", "_Print..." },
            { "PrintSubMenuHeader", "Print the _source view..." },
            { "PrintingModuleName", "Printing" },
            { "NoActiveWindow", "There is no active window to print." },
            { "ActiveWindowIsOutOfView", "The active view is not shown, so it cannot be printed." },
            { "Printing@CustomNote", "Note" },
            { "Printing@PrintSettings", "Print settings..." },
            { "Printing@Print", "Print" },
            { "Printing@Template", "Template" },
            { "Printing@Refresh", "Refresh" }
        };

        public string GetTranslation(string key) => Texts.TryGetValue(key, out var text) ? text : key;
    }
}
