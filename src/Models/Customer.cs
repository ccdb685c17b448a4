using System.Collections.Generic;
using Microsoft.AspNet.OData.Builder;

namespace ODContainment.Models
{
    /// <summary>
    /// A customer holds its orders by containment: the current order and the shipped orders.
    /// </summary>
    public class Customer
    {
        public int CustomerID { get; set; }
        public string FullName { get; set; }
        [Contained]
        public Order CurrentOrder { get; set; }
        [Contained]
        public IList<Order> OrdersShipped { get; set; }
    }
}
