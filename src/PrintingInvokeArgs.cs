namespace Printing
{
    /// <summary>
    /// What another module hands to PrintingModuleViewModel.LaunchPrint.
    /// </summary>
    public class PrintingInvokeArgs
    {
        /// <summary>The content to print; it must implement IPrintable.</summary>
        public object Printable { get; set; }

        public string PrintWindowTitle { get; set; }

        public bool DisposeAfterPrint { get; set; }

        public bool HideTemplateSelection { get; set; }

        public bool HideFreeComment { get; set; }
    }
}
