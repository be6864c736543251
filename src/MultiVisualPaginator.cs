/*
 * A DocumentPaginator over a fixed list of visuals. The page count is the list length, and page n
 * is visual n, with PageSize as its size and as both its bleed and content boxes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Printing
{
	/// <summary>
	/// Prints the given visuals one to a page, each page of PageSize.
	/// </summary>
	public class MultiVisualPaginator : DocumentPaginator
	{
		private readonly List<Visual> _visuals;

		public MultiVisualPaginator(List<Visual> visuals)
		{
			_visuals = visuals;
		}

		public override bool IsPageCountValid => true;

		public override int PageCount => _visuals.Count;

		public override Size PageSize { get; set; }

		public override IDocumentPaginatorSource Source => null;

		/// <summary>
		/// pageNumber is zero-based; outside 0 to Count-1 the list indexer throws.
		/// </summary>
		public override DocumentPage GetPage(int pageNumber)
		{
			var page = new Rect(PageSize);
			return new DocumentPage(_visuals[pageNumber], PageSize, page, page);
		}
	}
}
