/*
 * Wraps an array of memberships together with their pagination details.
 */
using GMA.Models;

namespace GMA.Models
{
    public class MembershipList
    {
        public Membership[] response { get; set; }
        public Pagination pagination { get; set; }
    }
}
