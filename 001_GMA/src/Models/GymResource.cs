/*
 * Pairs a numeric id with a name for one resource.
 */
namespace GMA.Models
{
    public class GymResource
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
