/*
 * Tests HomeController.Index's paging, sorting and grouping by passing it a hand-built GridCommand
 * and reading back the CustomBindingModel. Sort and group strings use the grid's
 * "Member-dir~Member-dir" form, so each case pairs request-style input with the product IDs
 * expected, in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telerik.Web.Mvc;
using Telerik.Web.Mvc.Extensions;
using Telerik.Web.Mvc.Infrastructure;
using TelerikMvcApplication3.Controllers;
using TelerikMvcApplication3.Models;
using Xunit;

namespace TelerikMvcApplication3.Tests
{
    public class HomeControllerTests
    {
        /// <summary>
        /// Builds the command directly instead of going through GridActionAttribute. A null orderBy
        /// or groupBy parses to an empty descriptor list, because ToDescriptors treats null as an
        /// empty string.
        /// </summary>
        private static ViewResult Index(int page, int pageSize, string orderBy = null, string groupBy = null)
        {
            return (ViewResult)new HomeController().Index(new GridCommand
            {
                Page = page,
                PageSize = pageSize,
                SortDescriptors = orderBy.ToDescriptors<SortDescriptor>(),
                GroupDescriptors = groupBy.ToDescriptors<GroupDescriptor>()
            });
        }

        private static IEnumerable<T> Items<T>(ViewResult result)
        {
            return ((CustomBindingModel)result.Model).Items.Cast<T>();
        }

        [Fact]
        public void Paging()
        {
            // With a page size of 0, the expected result is the first ten products even for page
            // 3, and ViewData Total counts all 20.
            var first = Index(3, 0);
            Assert.Equal(Enumerable.Range(1, 10), Items<Product>(first).Select(p => p.ProductID));
            Assert.Equal(20, first.ViewData["Total"]);
            Assert.Equal(Enumerable.Range(6, 5), Items<Product>(Index(2, 5)).Select(p => p.ProductID));
        }

        /// <summary>
        /// "Unknown-asc" expects the default ID order. The two-key case puts the discontinued
        /// products first (5, 9 and 17, per GroupingByOneColumn), ordered by name, and then the
        /// others.
        /// </summary>
        [Theory]
        [InlineData("ProductName-desc", new[] { 7, 14, 19, 20, 12 })]
        [InlineData("QuantityPerUnit-asc", new[] { 11, 12, 19, 1, 7 })]
        [InlineData("Unknown-asc", new[] { 1, 2, 3, 4, 5 })]
        [InlineData("Discontinued-desc~ProductName-asc", new[] { 17, 5, 9, 3, 18 })]
        public void Sorting(string orderBy, int[] productIds)
        {
            Assert.Equal(productIds, Items<Product>(Index(1, 5, orderBy)).Select(p => p.ProductID));
        }

        [Theory]
        [InlineData("Discontinued-asc", new object[] { false, true })]
        [InlineData("Discontinued-desc", new object[] { true, false })]
        public void GroupingByOneColumn(string groupBy, object[] keys)
        {
            var groups = Items<AggregateFunctionsGroup>(Index(1, 20, null, groupBy)).ToList();
            Assert.Equal(keys, groups.Select(g => g.Key));
            Assert.Equal(new[] { 5, 9, 17 }, groups.Single(g => (bool)g.Key).Items.Cast<Product>().Select(p => p.ProductID));
        }

        [Fact]
        public void GroupingWithSorting()
        {
            var groups = Items<AggregateFunctionsGroup>(Index(1, 5, "ProductName-asc", "Discontinued-desc"));
            // Flattened, the groups equal the Discontinued-desc~ProductName-asc sort case, so the
            // group key ranks ahead of the requested sort.
            Assert.Equal(new[] { 17, 5, 9, 3, 18 }, groups.SelectMany(g => g.Items.Cast<Product>()).Select(p => p.ProductID));
        }

        [Fact]
        public void GroupingNested()
        {
            // Under ascending order the last outer group has the true key. Its products are split
            // into QuantityPerUnit subgroups, ordered as ascending strings.
            var outer = Items<AggregateFunctionsGroup>(Index(1, 20, null, "Discontinued-asc~QuantityPerUnit-asc")).Last();
            var inner = outer.Items.Cast<AggregateFunctionsGroup>().ToList();
            Assert.True(outer.HasSubgroups);
            Assert.Equal(new[] { "18 - 500 g pkgs.", "20 - 1 kg tins", "36 boxes" }, inner.Select(g => g.Key));
            Assert.Equal(new[] { 9, 17, 5 }, inner.SelectMany(g => g.Items.Cast<Product>()).Select(p => p.ProductID));
        }
    }
}
