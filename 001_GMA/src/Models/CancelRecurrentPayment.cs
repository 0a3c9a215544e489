/*
 * Holds a single message string, the only member of this type.
 */
namespace GMA.Models
{
    public class CancelRecurrentPayment
    {
        public string message { get; set; }
    }
}
