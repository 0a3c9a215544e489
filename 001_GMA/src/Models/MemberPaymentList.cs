/*
 * Wraps an array of member payments with a count and pagination details.
 */
using GMA.Models;

namespace GMA.Models
{
    public class MemberPaymentList
    {
        public MemberPayment[] response { get; set; }
        public int count { get; set; }
        public Pagination pagination { get; set; }
    }
}
