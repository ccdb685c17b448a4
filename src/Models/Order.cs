/*
 * Order entity with an integer ID and a shipping address text.
 */
namespace ODContainment.Models
{
    public class Order
    {
        public int OrderID { get; set; }
        public string ShippingAddress { get; set; }
    }
}
