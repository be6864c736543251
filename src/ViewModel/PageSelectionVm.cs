/*
 * A per-page selection item that holds the page's visual and whether it is selected. Both are
 * dependency properties, so bindings see every change.
 */
using System.Windows;
using System.Windows.Media;

namespace Printing.ViewModel
{
    public class PageSelectionVm : DependencyObject
    {
        // Pages start selected, so Print without a click prints every page shown.
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(PageSelectionVm),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Null until a page visual is set.
        /// </summary>
        public static readonly DependencyProperty PageImageProperty =
            DependencyProperty.Register("PageImage", typeof(Visual), typeof(PageSelectionVm),
                new UIPropertyMetadata(null));

        public PageSelectionVm()
        {
        }

        public bool IsSelected
        {
            // Bindings and styles use the dependency property directly, not these wrappers, so
            // logic added here would be skipped.
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public Visual PageImage
        {
            get { return (Visual)GetValue(PageImageProperty); }
            set { SetValue(PageImageProperty, value); }
        }
    }
}
