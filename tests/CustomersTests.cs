/*
 * Runs end-to-end checks against the OData containment service, hosted in memory with no network
 * socket. One shared client feeds every request through the Web API pipeline that
 * WebApiConfig.Register sets up. Send, Get and Body are blocking helpers that the facts build on.
 * Each fact first resets the data through the constructor, so the facts can assume the seeded
 * customer 100 with shipped orders 101 and 102, whatever order they run in.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Xunit;

namespace ODContainment.Tests
{
    /// <summary>
    /// Drives the service in memory through WebApiConfig.Register. The customer list is static, so
    /// every test starts from a reset, and the tests of this one class never run in parallel.
    /// </summary>
    public class CustomersTests
    {
        /// <summary>
        /// Built once and shared by every fact, so all requests reach the same in-memory server and
        /// the same data.
        /// </summary>
        static readonly HttpClient Client = CreateClient();

        static HttpClient CreateClient()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            return new HttpClient(new HttpServer(config)) { BaseAddress = new System.Uri("http://localhost/odata/") };
        }

        public CustomersTests()
        {
            // xUnit builds a new instance for each fact, so this reset runs before every test, and
            // a failed reset fails the test early.
            Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Post, "ResetDataSource").StatusCode);
        }

        static HttpResponseMessage Send(HttpMethod method, string url, string json = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            // Blocks on the result so that the facts can stay synchronous. A null json sends the
            // request with no body.
            return Client.SendAsync(request).Result;
        }

        static string Get(string url, HttpStatusCode status = HttpStatusCode.OK)
        {
            HttpResponseMessage response = Send(HttpMethod.Get, url);
            // The status is checked before the body is read, so a wrong status fails here rather
            // than in a later string match.
            Assert.Equal(status, response.StatusCode);
            return Body(response);
        }

        static string Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void MetadataDeclaresModel()
        {
            string metadata = Get("$metadata");
            Assert.Contains("Namespace=\"ODContainment.Models\"", metadata);
            Assert.Contains("<EntitySet Name=\"Customers\"", metadata);
            Assert.Contains("<Function Name=\"GetCount\"", metadata);
            Assert.Contains("<Action Name=\"ResetDataSource\"", metadata);
            // ContainsTarget shows that the [Contained] attribute on OrdersShipped reached the
            // generated model.
            Assert.Contains("Name=\"OrdersShipped\" Type=\"Collection(ODContainment.Models.Order)\" ContainsTarget=\"true\"", metadata);
        }

        [Fact]
        public void GetsCustomersAndShippedOrders()
        {
            Assert.Contains("\"FullName\":\"Alex Sample\"", Get("Customers"));
            string orders = Get("Customers(100)/OrdersShipped");
            Assert.Contains("\"OrderID\":101", orders);
            Assert.Contains("\"OrderID\":102", orders);
            Assert.Contains("2 Example Lane", Get("Customers(100)/OrdersShipped(101)"));
        }

        [Fact]
        public void UnknownKeysAreErrors()
        {
            // These checks only require some non-success status, not a particular code.
            Assert.False(Send(HttpMethod.Get, "Customers(5)/OrdersShipped").IsSuccessStatusCode);
            Assert.False(Send(HttpMethod.Get, "Customers(100)/OrdersShipped(999)").IsSuccessStatusCode);
            Assert.False(Send(HttpMethod.Get, "Customers(5)/OrdersShipped/ODContainment.Models.GetCount(ShippingAddressContains='Lane')").IsSuccessStatusCode);
        }

        [Fact]
        public void PostNumbersAfterHighestShippedOrderAndResetDropsIt()
        {
            // The client's OrderID 5 is ignored: the server assigns 103, one past the highest
            // shipped ID, 102.
            HttpResponseMessage first = Send(HttpMethod.Post, "Customers(100)/OrdersShipped", "{\"OrderID\":5,\"ShippingAddress\":\"9 New Road\"}");
            Assert.Equal(HttpStatusCode.Created, first.StatusCode);
            Assert.Contains("\"OrderID\":103", Body(first));
            // With no OrderID in the body, numbering still continues from the new highest, 103,
            // giving 104.
            HttpResponseMessage second = Send(HttpMethod.Post, "Customers(100)/OrdersShipped", "{\"ShippingAddress\":\"9 New Road\"}");
            Assert.Contains("\"OrderID\":104", Body(second));

            Send(HttpMethod.Post, "ResetDataSource");
            // After the reset the added orders are gone, so the text "103" must not appear
            // anywhere in the list.
            Assert.DoesNotContain("103", Get("Customers(100)/OrdersShipped"));
        }

        [Fact]
        public void PutChangesShippedOrderAddress()
        {
            Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Put, "Customers(100)/OrdersShipped(101)", "{\"OrderID\":101,\"ShippingAddress\":\"7 Moved Street\"}").StatusCode);
            Assert.Contains("7 Moved Street", Get("Customers(100)/OrdersShipped(101)"));
        }

        [Fact]
        public void CurrentOrderIsReadReplacedAndDeleted()
        {
            Assert.Contains("1 Example Lane, Sampletown 00001", Get("Customers(100)/CurrentOrder"));
            // The OrderID sent here is not checked afterwards; only the address is verified.
            HttpResponseMessage put = Send(HttpMethod.Put, "Customers(100)/CurrentOrder", "{\"OrderID\":7,\"ShippingAddress\":\"8 Other Way\"}");
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            Assert.Contains("8 Other Way", Get("Customers(100)/CurrentOrder"));
            Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Delete, "Customers(100)/CurrentOrder").StatusCode);
        }

        [Fact]
        public void DeleteRemovesShippedOrder()
        {
            Assert.Equal(HttpStatusCode.NoContent, Send(HttpMethod.Delete, "Customers(100)/OrdersShipped(102)").StatusCode);
            Assert.DoesNotContain("\"OrderID\":102", Get("Customers(100)/OrdersShipped"));
        }

        [Fact]
        public void GetCountCountsMatchingShippedOrders()
        {
            const string url = "Customers(100)/OrdersShipped/ODContainment.Models.GetCount(ShippingAddressContains='{0}')";
            // Both seeded shipped orders contain "Lane", so the count is 2. "Nowhere" matches none
            // and gives 0.
            Assert.Contains("\"value\":2", Get(string.Format(url, "Lane")));
            Assert.Contains("\"value\":0", Get(string.Format(url, "Nowhere")));
            Send(HttpMethod.Post, "Customers(100)/OrdersShipped", "{\"ShippingAddress\":\"4 Example Lane\"}");
            // The order posted above also contains "Lane", raising the count from 2 to 3.
            Assert.Contains("\"value\":3", Get(string.Format(url, "Lane")));
        }

        [Fact]
        public void QueryOptionsAreAllowed()
        {
            // $select=FullName still returns the expanded OrdersShipped, which is why order 102
            // appears. $count adds @odata.count for the one filtered match.
            string customers = Get("Customers?$filter=FullName eq 'Alex Sample'&$expand=OrdersShipped&$select=FullName&$count=true&$top=1&$orderby=FullName");
            Assert.Contains("\"@odata.count\":1", customers);
            Assert.Contains("\"OrderID\":102", customers);
            string orders = Get("Customers(100)/OrdersShipped?$filter=OrderID gt 101");
            Assert.DoesNotContain("101", orders);
            Assert.Contains("\"OrderID\":102", orders);
            // Filtering on a property the model lacks is rejected with 400 rather than returning
            // an empty result.
            Get("Customers?$filter=Nothing eq 1", HttpStatusCode.BadRequest);
        }
    }
}
