/*
 * Pairs a list of check-ins with the pagination details for that page.
 */
using System.Collections.Generic;

namespace GMA.Models
{
    public class CheckInList
    {
        public List<CheckIn> response { get; set; }
        public Pagination pagination { get; set; }
    }
}
