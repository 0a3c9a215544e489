/*
 * Data shapes for a page of training videos. Each video exposes a full thumbnail address built
 * from its stored file name.
 */
using System.Collections.Generic;

namespace GMA.Models
{
	public class TrainingVideoList
	{
		public List<TrainingVideo> response { get; set; }
		public Pagination pagination { get; set; }
		
		
	}
	public class TrainingVideo
	{
		public int id { get; set; }
		public string title { get; set; }
		public string subtitle { get; set; }
		public int video_category_id { get; set; }
		public string video_type { get; set; }
		public string url { get; set; }
		public string thumbnail_file_name { get; set; }
		private string url_title { get; set; }
		public string file_name
		{
			get
			{
				// The stored name is appended to a fixed portal base, so a null name leaves just
				// the base.
				return "https://portal.fitness-hub.example/" + this.thumbnail_file_name;
			}
		}
	}
}
