/*
 * Code-behind for a print dialog: it lists the installed printers, preselects the default queue,
 * and passes button, combo and slider actions to a PrintDialogVm taken from DataContext. Actions
 * that change the printer or settings clear IsDataLoaded and call RefreshView. RefreshView
 * disables the controls, shows the progress indicator and a wait cursor, starts LoadPrintData, and
 * then polls IsDataLoaded on a BackgroundWorker until the load finishes or fails. When the wait
 * ends, the completion handler refreshes the visuals, re-enables the controls, and restores the
 * cursor and progress indicator.
 */
namespace Printing.View
{
    using Core.Lib.BaseClass;
    using Core.Utils;
    using Printing.ViewModel;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing.Printing;
    using System.Printing;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for PrintWindow.xaml
    /// </summary>
    public partial class PrintWindow : Window
    {
        /// <summary>
        /// Fills the printer combo and selects the entry whose text equals the default print
        /// queue's name. If no entry matches, nothing is selected. Setting SelectedIndex raises
        /// cmbPrinters_SelectionChanged, which returns early while DataContext holds no
        /// PrintDialogVm.
        /// </summary>
        public PrintWindow()
        {
            this.InitializeComponent();
            previewProgress.Visibility = Visibility.Visible;

            // InstalledPrinters holds printer names as strings, so each item's ToString below
            // yields the name compared against the queue.
            var printers = PrinterSettings.InstalledPrinters;
            for (var i = 0; i < printers.Count; i++)
            {
                cmbPrinters.Items.Add(printers[i]);
            }

            // The default queue is only needed for its name and is disposed once the matching loop
            // ends.
            using (var queue = LocalPrintServer.GetDefaultPrintQueue())
            {
                if (cmbPrinters != null)
                {
                    for (var i = 0; i < cmbPrinters.Items.Count; i++)
                    {
                        var printerName = cmbPrinters.Items[i].ToString();
                        if (printerName == queue.Name)
                        {
                            if (!string.IsNullOrEmpty(printerName))
                            {
                                cmbPrinters.SelectedIndex = i;
                            }
                            break;
                        }
                    }
                }
            }
            TranslateLabels();
        }

        /// <summary>
        /// Returns at once when DataContext is not a PrintDialogVm. Otherwise it returns before
        /// loading completes, and the completion handler finishes the refresh later.
        /// </summary>
        public void RefreshView()
        {
            // We cast DataContext on WPF thread instead of inside the queue so that we don't "steal" it from the WPF thread for the entire duration
            var printDialogVm = this.DataContext as PrintDialogVm;
            if (printDialogVm == null)
            {
                return;
            }

            previewProgress.Visibility = Visibility.Visible;
            SetControlsEnabled(false);

            bool? dataloadSuccess = null;
            // The cursor is captured before it is switched to Wait, so the completion handler can
            // restore it; a Wait cursor left by a refresh still running is not kept as the previous one.
            var previousCursor = this.Cursor == Cursors.Wait ? null : this.Cursor;
            Core.Utils.ThreadUtil.ExecuteInUiThread(() => this.Cursor = Cursors.Wait, System.Windows.Threading.DispatcherPriority.Normal);

            var watch = new Stopwatch();
            watch.Start();

            // dataloadSuccess stays null until this delegate has run. The worker's loop treats
            // null and true alike and keeps waiting for IsDataLoaded, while false ends the wait.
            Core.Utils.ThreadUtil.ExecuteInUiThread(() => dataloadSuccess = printDialogVm.LoadPrintData(), System.Windows.Threading.DispatcherPriority.Normal);

            BackgroundWorker bg = new BackgroundWorker();
            // Runs off the UI thread and reads the captured dataloadSuccess and the view model's
            // IsDataLoaded flag.
            bg.DoWork += (o, e) =>
            {
                var safeguard = 0ul;
                // Each pass sleeps 200 ms, so 180000 passes allow up to 36000 s (10 hours) before
                // the wait gives up and the completion handler runs anyway; a failed load ends it at once.
                while (!printDialogVm.IsDataLoaded && dataloadSuccess != false)
                {
                    Thread.Sleep(200);
                    safeguard = safeguard + 1;
                    if (safeguard > 180000)
                    {
                        break;
                    }
                }
            };
            bg.RunWorkerCompleted += (o, e) =>
            {
                // This codes will be run on UI thread, hence it will not hang the UI.
                // But avoid doing too much work here.
                printDialogVm.RefreshVisuals();
                // Controls are re-enabled after the wait ends, whether the data finished loading,
                // the load failed or the safeguard ran out.
                SetControlsEnabled(true);

                // previousCursor is null when this refresh began during another one, so Cursor is
                // cleared rather than set back to Wait.
                Core.Utils.ThreadUtil.ExecuteInUiThread(() => {
                    this.Cursor = previousCursor;
                    this.previewProgress.Visibility = Visibility.Hidden;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            };
            // Each call creates its own worker, so overlapping refreshes each run their own wait
            // and their own completion handler.
            bg.RunWorkerAsync();
        }

        /// <summary>
        /// Puts the supplied control in column 0, row 1 of controlGrid. Each call adds another
        /// child, so two calls stack two controls in that cell.
        /// </summary>
        public void SetPrintContentSelection(UserControl contentSelection)
        {
            contentSelection.SetValue(Grid.ColumnProperty, 0);
            contentSelection.SetValue(Grid.RowProperty, 1);
            controlGrid.Children.Add(contentSelection);
        }

        /// <summary>
        /// A null control is ignored. Otherwise it goes in column 1, spans three rows and is
        /// centred.
        /// </summary>
        public void SetPrintProgressControl(UserControl progressControl)
        {
            if (progressControl == null)
            {
                return;
            }

            progressControl.SetValue(Grid.ColumnProperty, 1);
            progressControl.SetValue(Grid.RowSpanProperty, 3);
            progressControl.HorizontalAlignment = HorizontalAlignment.Center;
            progressControl.VerticalAlignment = VerticalAlignment.Center;
            progressControl.IsEnabled = true;
            controlGrid.Children.Add(progressControl);
        }

        /// <summary>
        /// Looks up each caption by key through the shared Localization instance.
        /// </summary>
        private void TranslateLabels()
        {
            this.lblCustomNote.Content = Core.Lib.Utils.FactoryInstanceContainer.Localization.GetTranslation("Printing@CustomNote");
            this.btnPrintSettings.Content = Core.Lib.Utils.FactoryInstanceContainer.Localization.GetTranslation("Printing@PrintSettings");
            this.btnPrint.Content = Core.Lib.Utils.FactoryInstanceContainer.Localization.GetTranslation("Printing@Print");
            this.lblPrintTemplate.Content = Core.Lib.Utils.FactoryInstanceContainer.Localization.GetTranslation("Printing@Template");
            this.btnContentRefresh.Content = Core.Lib.Utils.FactoryInstanceContainer.Localization.GetTranslation("Printing@Refresh");
        }

        /// <summary>
        /// Prints with the current view model state without refreshing the preview first.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = this.DataContext as PrintDialogVm;
            if (dataContext != null)
            {
                dataContext.Print();
            }
        }

        /// <summary>
        /// The settings dialog may pick another printer. In that case the combo is synced through
        /// SelectPrinter, which raises cmbPrinters_SelectionChanged and its own refresh before the
        /// refresh below runs. Convert.ToString turns a null selection into an empty string, so an
        /// empty selection compares unequal to any non-empty name.
        /// </summary>
        private void btnPrintSettings_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = this.DataContext as PrintDialogVm;
            if (dataContext != null)
            {
                dataContext.ShowPrintSettings();

                if (dataContext.PrinterName != Convert.ToString(this.cmbPrinters.SelectedItem))
                {
                    SelectPrinter(dataContext.PrinterName);
                }

                dataContext.IsDataLoaded = false;
                RefreshView();
            }
        }

        private void btnContentRefresh_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = this.DataContext as PrintDialogVm;
            if (dataContext != null)
            {
                // IsDataLoaded is cleared first so the worker waits for the new load instead of
                // ending at once on the old flag.
                dataContext.IsDataLoaded = false;
                RefreshView();
            }
        }

        private void btnZoomMinus_Click(object sender, RoutedEventArgs e)
        {
            // Slider keeps Value within Minimum and Maximum, and any change raises
            // sliderZoom_ValueChanged.
            sliderZoom.Value -= sliderZoom.SmallChange;
        }
        private void btnZoomPlus_Click(object sender, RoutedEventArgs e)
        {
            sliderZoom.Value += sliderZoom.SmallChange;
        }

        /// <summary>
        /// Toggles the eight interactive controls together, so no action can start while a refresh
        /// is waiting.
        /// </summary>
        private void SetControlsEnabled(bool isEnabled)
        {
            this.btnPrintSettings.IsEnabled = isEnabled;
            this.btnZoomMinus.IsEnabled = isEnabled;
            this.sliderZoom.IsEnabled = isEnabled;
            this.cmbTemplates.IsEnabled = isEnabled;
            this.btnContentRefresh.IsEnabled = isEnabled;
            this.cmbPrinters.IsEnabled = isEnabled;
            this.btnPrint.IsEnabled = isEnabled;
            this.btnZoomPlus.IsEnabled = isEnabled;
        }

        private void cmbPrinters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var dataContext = this.DataContext as PrintDialogVm;
                if (dataContext == null)
                {
                    return;
                }

                if (!(sender is ComboBox))
                {
                    return;
                }

                // With no selection (index -1), the empty name is passed on to ChangePrinter.
                var printerName = string.Empty;
                if (this.cmbPrinters.SelectedIndex != -1)
                {
                    printerName = this.cmbPrinters.SelectedItem.ToString();
                }

                // IsDataLoaded is cleared before ChangePrinter so RefreshView waits for data that
                // matches the new printer.
                dataContext.IsDataLoaded = false;
                dataContext.ChangePrinter(printerName);

                RefreshView();
            }
            catch (Exception ex)
            {
                // Any failure is logged with its message appended directly to the method name, and
                // the view stays as it was.
                Core.Lib.BaseClass.Logger.Instance.Error("PrintWindow::cmbPrinters_SelectionChanged" + ex.Message);
            }
        }

        /// <summary>
        /// An empty or null name leaves the selection unchanged.
        /// </summary>
        private void SelectPrinter(string printerName)
        {
            if (string.IsNullOrEmpty(printerName))
            {
                return;
            }

            var itemPrinterName = string.Empty;
            var i = 0;
            for (; i < cmbPrinters.Items.Count; i++)
            {
                itemPrinterName = cmbPrinters.Items[i].ToString();

                if (itemPrinterName == printerName)
                {
                    break;
                }
                // Cleared on each miss so that after the loop the name is non-empty only on a
                // match, with i at that index. For example, with items "A" and "B", "B" breaks at
                // i = 1, while "C" ends with i = 2 and an empty name, so nothing is selected.
                itemPrinterName = string.Empty;
            }

            if (!string.IsNullOrEmpty(itemPrinterName))
            {
                cmbPrinters.SelectedIndex = i;
            }
        }
        private void sliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sender is Slider)
            {
                var newValue = e.NewValue;

                var dataContext = this.DataContext as PrintDialogVm;
                if (dataContext != null)
                {
                    // The slider value is treated as a percentage and applied to both axes, so 150
                    // gives a scale of 1.5.
                    dataContext.PreviewScaleX = newValue / 100d;
                    dataContext.PreviewScaleY = newValue / 100d;
                }
            }
        }
    }
}
