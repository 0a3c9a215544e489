/*
 * Wraps an array of measurements together with a count and pagination details.
 */
using GMA.Models;

namespace GMA.Models
{
    public class MeasurementList
    {
        public Measurement[] response { get; set; }
        public int count { get; set; }
        public Pagination pagination { get; set; }
    }
}
