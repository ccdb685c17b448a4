/*
 * Builds the OData model exposing the Customers set, a GetCount function bound to Order
 * collections and an unbound ResetDataSource action. It enables query options and mounts the model
 * under the "odata" prefix, leaving JSON as the sole formatter.
 */
using System;

using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Net.Http.Formatting;
using System.Web.Http;

using Microsoft.AspNet.OData.Routing;

using ODContainment.Models;

using Microsoft.OData.Edm;
using Microsoft.AspNet.OData.Builder;

using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;

namespace ODContainment
{
    public static class WebApiConfig
    {

        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            ODataConventionModelBuilder modelBuilder = new ODataConventionModelBuilder();
            EntityTypeConfiguration<Order> orderType = modelBuilder.EntityType<Order>();

            modelBuilder.EntitySet<Customer>("Customers");
            // Bound to a collection of Order, so it is called on a collection path such as
            // OrdersShipped, using its namespace-qualified name.
            var function = orderType.Collection.Function("GetCount");
            function.Parameter<string>("ShippingAddressContains");
            function.Returns<int>();

            modelBuilder.Action("ResetDataSource");

            // Must match ODContainment.Models, the namespace used in the controller's GetCount
            // route template.
            modelBuilder.Namespace = typeof(Customer).Namespace;
            // MaxTop(null) removes the upper limit on $top.
            config.Select().Expand().Filter().OrderBy().MaxTop(null).Count();
            config.MapODataServiceRoute("OData", "odata", modelBuilder.GetEdmModel());
            config.Formatters.Clear();
            config.Formatters.Add(new JsonMediaTypeFormatter());
        }
    }
}
