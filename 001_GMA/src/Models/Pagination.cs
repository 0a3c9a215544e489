/*
 * Paging details shared by list responses: current page, totals and page size.
 */
namespace GMA.Models
{
	public class Pagination
	{
		public int current_page { get; set; }
		public int pages { get; set; }
		public int total { get; set; }
		public int page_size { get; set; }
		public int count { get; set; }
	}
}
