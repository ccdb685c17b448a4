/*
 * Serves OData endpoints over one in-memory list of customers that lives for the whole process.
 * Each action looks up a customer by ID, then reads or changes that customer's shipped orders or
 * current order. The first controller instance fills the static list, and ResetDataSource replaces
 * it, so every request reads and changes the same objects in between. Attribute routes give
 * templates such as Customers(100)/OrdersShipped(101), and the other actions are matched by OData
 * naming conventions. Lookups use Single, so an ID with no match or with duplicates throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using ODContainment.Models;

namespace ODContainment.Controllers
{
    public class CustomersController : ODataController
    {
        /// <summary>
        /// Shared by all controller instances, and Web API builds one instance per request; it is
        /// null until the first construction.
        /// </summary>
        static IList<Customer> _Customers = null;
        public CustomersController()
        {
            // Seeds the list only once, so later instances see changes made by earlier requests.
            if (_Customers == null)
            {
                _Customers = InitCustomers();
            }
        }

        /// <summary>
        /// EnableQuery applies the configured query options, such as $filter and $select, to the
        /// IQueryable returned here.
        /// </summary>
        [EnableQuery]
        public IHttpActionResult Get()
        {
            return Ok(_Customers.AsQueryable());
        }


        [EnableQuery]
        public IHttpActionResult GetOrdersShipped(int key)
        {
            // The key comes from the customer segment of a URL like Customers(100)/OrdersShipped.
            IList<Order> orders = _Customers.Single(c => c.CustomerID == key).OrdersShipped;
            return Ok(orders);
        }


        [EnableQuery]
        [ODataRoute("Customers({CustomerId})/OrdersShipped({OrderId})")]
        public IHttpActionResult GetSingleOrderShipped(int CustomerId, int OrderId)
        {
            IList<Order> orders = _Customers.Single(c => c.CustomerID == CustomerId).OrdersShipped;

            // Throws if the customer has no order with this ID.
            Order order = orders.Single(o => o.OrderID == OrderId);

            return Ok(order);
        }

        [EnableQuery]
        public IHttpActionResult GetCurrentOrder(int key)
        {
            Order order = _Customers.Single(c => c.CustomerID == key).CurrentOrder;
            return Ok(order);
        }

        [HttpGet]
        [ODataRoute("Customers({CustomerId})/OrdersShipped/ODContainment.Models.GetCount(ShippingAddressContains={ShippingAddressContains})")]
        public IHttpActionResult GetCount(int CustomerId, [FromODataUri] string ShippingAddressContains)
        {
            IList<Order> orders = _Customers.Single(c => c.CustomerID == CustomerId).OrdersShipped;
            // Counts orders whose address contains the text, with an ordinal and case-sensitive
            // match; a null address is skipped. With the seed data, "Lane" gives 2.
            return Ok(orders.Count(o => o.ShippingAddress != null && o.ShippingAddress.Contains(ShippingAddressContains)));
        }

        public IHttpActionResult PostToOrdersShippedFromCustomer(int key, Order order)
        {
            Customer customer = _Customers.Single(c => c.CustomerID == key);
            // Locks the customer's list so that concurrent posts through this action compute the
            // next ID and add the order as one step.
            lock (customer.OrdersShipped)
            {
                // Any OrderID sent by the client is overwritten. An empty list yields
                // DefaultIfEmpty's 0, so the first ID is 1; with 101 and 102 present the new ID is
                // 103.
                order.OrderID = customer.OrdersShipped.Select(o => o.OrderID).DefaultIfEmpty().Max() + 1;
                customer.OrdersShipped.Add(order);
            }

            return Created(order);
        }

        [ODataRoute("Customers({CustomerId})/CurrentOrder")]
        public IHttpActionResult PutToCurrentOrderFromCustomer(int CustomerId, [FromBody] Order Order)
        {
            Customer customer = _Customers.Single(c => c.CustomerID == CustomerId);
            // Replaces the stored object outright, so fields missing from the body are not kept
            // from the old order.
            customer.CurrentOrder = Order;

            return Ok(Order);
        }

        [ODataRoute("Customers({CustomerId})/OrdersShipped({OrderId})")]
        public IHttpActionResult PutToOrderShipped(int CustomerId, int OrderId, [FromBody] Order Order)
        {
            Customer customer = _Customers.Single(c => c.CustomerID == CustomerId);
            Order order = customer.OrdersShipped.Single(o => o.OrderID == OrderId);
            // Copies only the shipping address onto the stored order and keeps its ID; the
            // response echoes the request body.
            order.ShippingAddress = Order.ShippingAddress;

            return Ok(Order);
        }

        [ODataRoute("Customers({CustomerId})/OrdersShipped({OrderId})")]
        public IHttpActionResult DeleteOrderShippedFromCustomer(int CustomerId, int OrderId)
        {
            Customer customer = _Customers.Single(c => c.CustomerID == CustomerId);
            Order order = customer.OrdersShipped.Single(o => o.OrderID == OrderId);
            // If Remove reports false, the action returns 500.
            if (customer.OrdersShipped.Remove(order))
            {
                return StatusCode(HttpStatusCode.NoContent);
            }
            else
            {
                return StatusCode(HttpStatusCode.InternalServerError);
            }
        }

        [ODataRoute("Customers({CustomerId})/CurrentOrder")]
        public IHttpActionResult DeleteCurrentOrderFromCustomer(int CustomerId)
        {
            Customer customer = _Customers.Single(c => c.CustomerID == CustomerId);
            customer.CurrentOrder = null;
            return StatusCode(HttpStatusCode.NoContent);
        }

        // for demo use only; resets the service to the state it was in when service first initializes.
        [ODataRoute("ResetDataSource")]
        public IHttpActionResult ResetDataSource()
        {
            // Swaps in a new list; objects already obtained by running requests are untouched.
            _Customers = InitCustomers();
            return StatusCode(HttpStatusCode.NoContent);
        }

        private static IList<Customer> InitCustomers()
        {
            // One customer, 100, with current order 100 and shipped orders 101 and 102.
            return new List<Customer>
            {
                new Customer
                {
                    CustomerID = 100,
                    FullName = "Alex Sample",
                    CurrentOrder = new Order
                    {
                        OrderID = 100,
                        ShippingAddress = "1 Example Lane, Sampletown 00001"
                    },
                    OrdersShipped = new List<Order>
                    {
                        new Order
                        {
                            OrderID = 101,
                            ShippingAddress = "2 Example Lane, Sampletown 00002"
                        },
                        new Order
                        {
                            OrderID = 102,
                            ShippingAddress = "3 Example Lane, Sampletown 00003"
                        }
                    }
                }
            };
        }
    }
}
