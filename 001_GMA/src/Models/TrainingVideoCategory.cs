/*
 * Data shapes for a page of training video categories, each with its video count and a full
 * thumbnail address.
 */
using System.Collections.Generic;

namespace GMA.Models
{
	public class TrainingVideoCategoryList
    {
		public List<TrainingVideoCategory> response { get; set; }
		public Pagination pagination { get; set; }
    }
    public class TrainingVideoCategory
    {
        public int id { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string description { get; set; }
        public int training_video_count { get; set; }
        public string thumbnail_file_name { get; set; }
        public string file_name
        {
            get {
                // Concatenates the same fixed portal base used by TrainingVideo with
                // thumbnail_file_name.
                return "https://portal.fitness-hub.example/" + this.thumbnail_file_name;
            }
        }
    }
}
