using System.Windows;

namespace Printing.ViewModel
{
    /// <summary>
    /// Derives from DependencyObject, so instances carry WPF thread affinity.
    /// </summary>
    public class PageViewModel : DependencyObject
    {
        public PageViewModel()
        {
        }
    }
}
