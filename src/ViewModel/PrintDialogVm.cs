/*
 * Lists the XAML print templates found in a PrintTemplates folder beside the running assembly and
 * picks the first one by default. A printable module passed in from outside turns the chosen
 * template and custom data into page visuals sized to the current printer's printable area. Those
 * visuals are shown as a selectable page list, and the selected pages are sent to the printer
 * through a WPF PrintDialog. Call LoadPrintData before RefreshVisuals: the refresh only copies
 * visuals that were already loaded, and changing the template only triggers such a refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Core.Lib.Interface;
using System.Printing;

namespace Printing.ViewModel
{
	public class PrintDialogVm : DependencyObject
	{
		public const string TemplatePath = @"PrintTemplates";
		/// <summary>
		/// WPF shares a metadata default value across every instance, so the constructor gives each
		/// view model its own collection instead of relying on this one.
		/// </summary>
		public static readonly DependencyProperty AvailableTemplatesProperty =
			DependencyProperty.Register("AvailableTemplates",
				typeof(ObservableCollection<string>), typeof(PrintDialogVm),
				new UIPropertyMetadata(new ObservableCollection<string>()));

		public static readonly DependencyProperty CustomDataProperty =
			DependencyProperty.Register("CustomData", typeof(string), typeof(PrintDialogVm),
				new UIPropertyMetadata("", CustomDataChanged));

		/// <summary>
		/// Holds one entry per loaded page; Print sends only the entries whose IsSelected is true.
		/// </summary>
		public static readonly DependencyProperty PageSelectionProperty =
			DependencyProperty.Register("PageSelection",
				typeof(ObservableCollection<PageSelectionVm>), typeof(PrintDialogVm),
				new UIPropertyMetadata(new ObservableCollection<PageSelectionVm>()));

		public static readonly DependencyProperty PreviewScaleXProperty =
			DependencyProperty.Register("PreviewScaleX",
				typeof(double), typeof(PrintDialogVm),
				new UIPropertyMetadata(1.0));

		public static readonly DependencyProperty PreviewScaleYProperty =
			DependencyProperty.Register("PreviewScaleY",
				typeof(double), typeof(PrintDialogVm),
				new UIPropertyMetadata(1.0));

		public static readonly DependencyProperty PrinterNameProperty =
			DependencyProperty.Register("PrinterName", typeof(string),
				typeof(PrintDialogVm), new UIPropertyMetadata(""));

		public static readonly DependencyProperty PrintProgressProperty =
			DependencyProperty.Register("PrintProgress", typeof(uint), typeof(PrintDialogVm),
				new UIPropertyMetadata((uint)0));

		public static readonly DependencyProperty TemplateFileProperty =
			DependencyProperty.Register("TemplateFile",
				typeof(string), typeof(PrintDialogVm),
				new UIPropertyMetadata("", TemplateFileChanged));

		/// <summary>
		/// Base folder that the template directory is resolved against, in both the constructor and
		/// LoadPrintData.
		/// </summary>
		public string currentAssemblyDirectoryName;

		private IPrintable _printableModule;
		private IPrintableUserParameters _printableUserParameters;

		/// <summary>
		/// Last pages returned by the printable module. Only LoadPrintData replaces this list;
		/// RefreshVisuals reads it.
		/// </summary>
		private List<Visual> _visuals;
		private bool _isDataLoaded;
		private Size _pagePrintableArea;
		private PrintDialog _printDialog;

		public PrintDialogVm()
		{
			currentAssemblyDirectoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			_visuals = new List<Visual>();
			PageSelection = new ObservableCollection<PageSelectionVm>();
			// A placeholder size, replaced by the print dialog's printable area a few lines later.
			PagePrintableArea = new Size(500, 800);

			AvailableTemplates = new ObservableCollection<string>();

			var directoryInfo = new DirectoryInfo(Path.Combine(currentAssemblyDirectoryName, TemplatePath));

			// Only the file names are kept, so LoadPrintData has to recombine each one with the
			// template folder.
			var fileInfos = directoryInfo.GetFiles("*.xaml");

			for(int i = 0; i < fileInfos.Length; i++)
			{
				FileInfo file = fileInfos[i];

				AvailableTemplates.Add(file.Name);
			}

			if(AvailableTemplates.Count > 0)
			{
				// Setting TemplateFile fires TemplateFileChanged. At this point PrintableModule is
				// still null, so RefreshVisuals returns without doing anything.
				TemplateFile = AvailableTemplates[0];
			}

			// The dialog's default print queue supplies the initial printable area and printer
			// name.
			printDialog = new PrintDialog();
			try
			{
				PagePrintableArea = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
				PrinterName = printDialog.PrintQueue.Name;
			}
			catch(Exception)
			{
				throw;
			}
		}

		public ObservableCollection<string> AvailableTemplates
		{
			get { return (ObservableCollection<string>)GetValue(AvailableTemplatesProperty); }
			set { SetValue(AvailableTemplatesProperty, value); }
		}

		public string CustomData
		{
			get { return (string)GetValue(CustomDataProperty); }
			set { SetValue(CustomDataProperty, value); }
		}

		public bool IsDataLoaded
		{
			get { return _isDataLoaded; }
			set { _isDataLoaded = value; }
		}

		public Size PagePrintableArea
		{
			get { return _pagePrintableArea; }
			set { _pagePrintableArea = value; }
		}

		public ObservableCollection<PageSelectionVm> PageSelection
		{
			get { return (ObservableCollection<PageSelectionVm>)GetValue(PageSelectionProperty); }
			set { SetValue(PageSelectionProperty, value); }
		}

		public double PreviewScaleX
		{
			get { return (double)GetValue(PreviewScaleXProperty); }
			set { SetValue(PreviewScaleXProperty, value); }
		}

		public double PreviewScaleY
		{
			get { return (double)GetValue(PreviewScaleYProperty); }
			set { SetValue(PreviewScaleYProperty, value); }
		}

		public IPrintable PrintableModule
		{
			get { return _printableModule; }
			set { _printableModule = value; }
		}

		public IPrintableUserParameters PrintableUserParameters
		{
			get { return _printableUserParameters; }
			set { _printableUserParameters = value; }
		}

		public string PrinterName
		{
			get { return (string)GetValue(PrinterNameProperty); }
			set { SetValue(PrinterNameProperty, value); }
		}

		public uint? PrintProgress
		{
			get { return (uint)GetValue(PrintProgressProperty); }
			set { SetValue(PrintProgressProperty, value); }
		}

		public string TemplateFile
		{
			get { return (string)GetValue(TemplateFileProperty); }
			set { SetValue(TemplateFileProperty, value); }
		}

		PrintDialog printDialog
		{
			get { return _printDialog; }
			set { _printDialog = value; }
		}

		public void ChangePrinter(string printerName)
		{
			if(printDialog == null) return;
			// Looks up the named queue on the local print server and then copies that queue's
			// printable area and name. Unlike ShowPrintSettings, this method leaves the page list
			// as it is.
			printDialog.PrintQueue = new PrintQueue(new PrintServer(), printerName);
			PagePrintableArea = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
			PrinterName = printDialog.PrintQueue.Name;
		}

		/// <summary>
		/// Returns true only when a module is set and GetVisuals returns without throwing. The
		/// result is also stored in IsDataLoaded.
		/// </summary>
		public bool LoadPrintData()
		{
			if(PrintableModule != null)
			{
				// The list is cleared and the flag reset before the call, so a thrown exception
				// leaves no pages from the earlier load.
				_visuals.Clear();

				IsDataLoaded = false;

				var filePath = Path.Combine(currentAssemblyDirectoryName, TemplatePath);

				filePath = Path.Combine(filePath, TemplateFile);

				try
				{
					// The module receives the printable area, the full path
					// PrintTemplates/TemplateFile under the assembly folder, and CustomData.
					_visuals = PrintableModule.GetVisuals(PagePrintableArea, filePath, CustomData);

					IsDataLoaded = true;
				}
				catch(Exception ex)
				{
					Core.Lib.BaseClass.Logger.Instance.Error("PrintDialogVm::LoadPrintData" + ex.Message);
					IsDataLoaded = false;
				}
			}
			else
			{
				IsDataLoaded = false;
			}

			return IsDataLoaded;
		}

		public void Print()
		{
			// Each selected entry contributes its PageImage visual, and the pages keep their list
			// order.
			var pageSelection = PageSelection
				.Where(ps => ps.IsSelected).Select(ps => ps.PageImage);

			// When no page is selected, the method returns and nothing is printed.
			if(pageSelection.Count() == 0)
			{
				return;
			}

			// Sets the orientation on the dialog's print ticket before the paginator reads the
			// printable area.
			if(PrintableUserParameters != null && PrintableUserParameters.ForceLandscape())
			{
				printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
			}

			var visualsToPrint = pageSelection.ToList();

			// Each visual becomes one page of the document, sized to the dialog's current
			// printable area.
			var paginator = new MultiVisualPaginator(visualsToPrint);

			paginator.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);

			printDialog.PrintDocument(paginator, @"Druckvorlage");
		}

		public void RefreshVisuals()
		{
			if(PrintableModule == null) return;

			// Rebuilds the page list from the last loaded pages; each entry starts selected, as
			// PageSelectionVm defaults.
			PageSelection.Clear();

			foreach(var visual in _visuals)
			{
				PageSelection.Add(new PageSelectionVm {PageImage = visual});
			}
		}

		public void ShowPrintSettings()
		{
			var result = printDialog.ShowDialog();

			// ShowDialog returns a nullable bool, and only true (the user confirmed) goes on to
			// apply the settings.
			if(result == null || result == false) return;

			UpdatePrinterSettings();
		}

		private static void CustomDataChanged(object o, DependencyPropertyChangedEventArgs r)
		{
		}

		/// <summary>
		/// Switching templates only rebuilds the page list from the visuals already loaded. It does
		/// not call LoadPrintData.
		/// </summary>
		private static void TemplateFileChanged(object o, DependencyPropertyChangedEventArgs r)
		{
			if(o is PrintDialogVm dialog)
			{
				dialog.RefreshVisuals();
			}
		}

		/// <summary>
		/// Reads back the printable area and printer name after the settings dialog has closed. The
		/// page list is rebuilt from the visuals already held.
		/// </summary>
		private void UpdatePrinterSettings()
		{
			if(printDialog == null) return;
			try
			{
				PagePrintableArea = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
				RefreshVisuals();
				PrinterName = printDialog.PrintQueue.Name;
			}
			catch(Exception)
			{
				throw;
			}
		}
	}
}
