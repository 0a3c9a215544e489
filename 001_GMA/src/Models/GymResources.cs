/*
 * Holds a list of resources and a separate count that nothing ties to the list's length.
 */
using System.Collections.Generic;

namespace GMA.Models
{
    public class GymResources
    {
        public List<GymResource> response { get; set; }
        public int count { get; set; }
    }
}
