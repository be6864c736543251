// Stand-in for the host application's library (Core.*), which is the maker's and not published: only the
// members that the Printing module calls. The interfaces are implemented by the host; the static helpers
// work on the running WPF application.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Core.Lib.Interface;

namespace Core.Lib.Interface
{
    public enum MenubarCategory
    {
        File
    }

    public interface IPrintable
    {
        List<Visual> GetVisuals(Size pagePrintableArea, string templateFilePath, string customData);
    }

    public interface IPrintableContentSelection
    {
        bool HasContentSelection { get; }

        /// <summary>Returns false when the user declines to print the selection.</summary>
        bool ShowPreNotificationMessage();

        object GetPrintContentSelection();

        object GetPrintProgressControl();
    }

    public interface IPrintableUserParameters
    {
        bool ForceLandscape();
    }

    public interface IMenuBar
    {
        void Add(string moduleName, string header, ICommand command, InputBinding inputBinding,
            MenubarCategory category, Window owner, string moduleVersion);
    }

    public interface IWindowManager
    {
        string ActiveWindowTitle { get; }

        object GetPrintables();
    }

    public interface ICustomLogger
    {
        void Error(string message);
    }

    public interface ILocalizationProvider
    {
        string GetTranslation(string key);
    }
}

namespace Core.Lib.Threading
{
    public interface IDispatcherProxy
    {
        void Invoke(Action action, DispatcherPriority priority);
    }
}

namespace Core.Lib.UserControls.MessageWindowServices
{
    public enum DialogType
    {
        Warning
    }

    public class DialogConfiguration
    {
        public DialogConfiguration(string message, string caption, Guid id)
        {
            Message = message;
            Caption = caption;
            Id = id;
        }

        public string Message { get; }

        public string Caption { get; }

        public Guid Id { get; }
    }

    public interface IMessageWindowService
    {
        void ShowDialog(DialogType type, DialogConfiguration configuration, Window owner = null);
    }
}

namespace Core.Lib.UsageAnalytics
{
    public class UsageAnalyticsPropertiesFactory
    {
        public KeyValuePair<string, string> GetNameProperty(string name) => new KeyValuePair<string, string>("Name", name);
    }

    public interface IUsageAnalyticsCollector
    {
        UsageAnalyticsPropertiesFactory PropertiesFactory { get; }

        void PublishEventData(string eventName, KeyValuePair<string, string> property);
    }
}

namespace Core.Lib.Utils
{
    public static class Helpers
    {
        public static Window MainWindow => Application.Current?.MainWindow;
    }

    public static class FactoryInstanceContainer
    {
        /// <summary>Set by the host at start.</summary>
        public static ILocalizationProvider Localization { get; set; }
    }

    public static class RegionNames
    {
        public const string SourceSelector = "SourceSelector";
    }
}

namespace Core.Lib.BaseClass
{
    public class Logger : ICustomLogger
    {
        public static Logger Instance { get; } = new Logger();

        public void Error(string message) => Trace.TraceError(message);
    }
}

namespace Core.Utils
{
    public static class ThreadUtil
    {
        /// <summary>Runs the action on the application's dispatcher and waits for it.</summary>
        public static void ExecuteInUiThread(Action action, DispatcherPriority priority)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action, priority);
        }
    }
}
