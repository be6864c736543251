/*
 * Implements IPrintable with two pages built from a XAML template file. Each page is parsed anew,
 * gets its page number in PageContent and the custom text in Note, and is laid out to the
 * printable area.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Core.Lib.Interface;

namespace Example
{
    /// <summary>
    /// The example's printable: two pages, each the chosen template filled with its text and the note.
    /// </summary>
    public class SamplePrintable : IPrintable
    {
        public List<Visual> GetVisuals(Size pagePrintableArea, string templateFilePath, string customData)
        {
            var pages = new List<Visual>();
            var template = File.ReadAllText(templateFilePath);
            // The template is parsed on each pass so that each page is its own element tree.
            for (var number = 1; number <= 2; number++)
            {
                // This fails if the root isn't a FrameworkElement or lacks elements named
                // PageContent (a ContentControl) and Note (a TextBlock).
                var page = (FrameworkElement)XamlReader.Parse(template);
                ((ContentControl)page.FindName("PageContent")).Content = "Sample page " + number;
                ((TextBlock)page.FindName("Note")).Text = customData;
                // The page is never hosted in a window, so layout has to be run by hand before it
                // can be printed.
                page.Measure(pagePrintableArea);
                page.Arrange(new Rect(pagePrintableArea));
                page.UpdateLayout();
                pages.Add(page);
            }
            return pages;
        }
    }
}
