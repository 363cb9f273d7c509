/*
 * Serves the product grid's Index page by turning a grid command into query steps on the Products
 * table. The steps run in a fixed order: sorting, then paging, then optional in-memory grouping.
 * GetData opens one data context and records the full row count in ViewData["Total"]. It then
 * passes the query through ApplySorting and ApplyPaging, and either lists the page or hands it to
 * ApplyGrouping. ApplyGrouping composes BuildInnerGroup and BuildOuterGroup into one selector that
 * nests groups by the requested members. Sorting and grouping recognize only ProductName,
 * ProductID, QuantityPerUnit and Discontinued.
 */
using System.Web;
using System.Web.Mvc;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using TelerikMvcApplication3.Models;
using Telerik.Web.Mvc;
using System;
using Telerik.Web.Mvc.Extensions;
using Telerik.Web.Mvc.Infrastructure;

namespace TelerikMvcApplication3.Controllers
{
    /// <summary>
    /// Applies the MVC HandleError exception filter to every action of this controller.
    /// </summary>
    [HandleError]
    public class HomeController : Controller
    {
        [GridAction(GridName = "Grid")]
        public ActionResult Index(GridCommand command)
        {
            // A command whose PageSize is 0 is replaced by a freshly constructed GridCommand
            // before querying, and the resulting items are wrapped in a CustomBindingModel for the
            // view.
            return View(new CustomBindingModel
            {
                Items = GetData(!IsEmptyCommand(command) ? command : new GridCommand())
            });
        }

        /// <summary>
        /// A zero page size alone marks the command as empty; sorting and grouping descriptors are
        /// not looked at.
        /// </summary>
        private bool IsEmptyCommand(GridCommand command)
        {
            return command.PageSize == 0;
        }
        private IEnumerable GetData(GridCommand command)
        {
            // Every result, including grouped lists, is materialized inside this using block, so
            // each query runs before the context is disposed.
            using (var northwind = new NorthwindDataContext())
            {
                var products = northwind.Products.AsQueryable();

                // Counted before sorting and paging, so the total covers the whole table, not the
                // page: with 50 rows and a page size of 10 the grid still receives 50.
                ViewData["Total"] = products.Count();
                var groups = command.GroupDescriptors;

                // Sorting must come before paging so each page is a slice of one consistent order,
                // and group members are ordered first so rows of one group sit together.
                products = ApplySorting(products, groups, command.SortDescriptors);
                products = ApplyPaging(command.Page, command.PageSize, products);



                // Grouping runs after paging, so groups are built only from the rows of the
                // current page.
                if (groups.Any())
                {
                    return ApplyGrouping(products, groups);
                }
                else
                {
                    // ToList executes the query now, while the context is still open.
                    return products.ToList();
                }
            }
        }

        /// <summary>
        /// Descriptors are walked from last to first: the last becomes the innermost grouping over
        /// products, and each earlier one wraps the selector built so far in an outer grouping. For
        /// example, descriptors [Discontinued, ProductName] yield top-level groups keyed by
        /// Discontinued, each holding groups keyed by ProductName whose items are product lists.
        /// Because data is passed on as IEnumerable&lt;Product&gt;, GroupBy is the in-memory
        /// Enumerable version, run over the already fetched page.
        /// </summary>
        private static IEnumerable<AggregateFunctionsGroup> ApplyGrouping(IQueryable<Product> data, IList<GroupDescriptor> groupDescriptors)
        {
            System.Func<IEnumerable<Product>, IEnumerable<AggregateFunctionsGroup>> tempSelector = null;

            foreach (var groupField in groupDescriptors.Reverse())
            {
                if (tempSelector == null)
                {

                    // The first pass builds the innermost level, where each group's items are the
                    // plain list of its products.
                    if (groupField.Member == ("ProductName"))
                    {
                        tempSelector = (g) => BuildInnerGroup(
                                                    g.Select((p) => p),
                                                    p => p.ProductName,
                                                    (i) => i.ToList());
                    }
                    else
                        if (groupField.Member == ("ProductID"))
                        {
                            tempSelector = (g) => BuildInnerGroup(
                                                      g.Select((p) => p),
                                                      p => p.ProductID,
                                                      (i) => i.ToList());
                        }
                        else
                            if (groupField.Member == ("QuantityPerUnit"))
                        {
                            tempSelector = (g) => BuildInnerGroup(
                                                        g.Select((p) => p),
                                                        p => p.QuantityPerUnit,
                                                        (i) => i.ToList());
                        }
                            else
                            {
                                if (groupField.Member == ("Discontinued"))
                                {
                                    tempSelector = (g) => BuildInnerGroup(
                                                                g.Select((p) => p),
                                                                p => p.Discontinued,
                                                                (i) => i.ToList());
                                }

                            }


                }
                else
                {


                    if (groupField.Member == ("ProductName"))
                    {
                        // Copying into a local is required: the lambda captures the variable, and
                        // capturing tempSelector itself would make the new selector call itself
                        // after tempSelector is reassigned, recursing without end.
                        var tempSelector2 = tempSelector;
                        tempSelector = (g) => BuildOuterGroup(
                                                    g,
                                                    p => p.ProductName,
                                                    tempSelector2);
                    }
                    else
                        if (groupField.Member == ("ProductID"))
                        {
                            var tempSelector2 = tempSelector;
                            tempSelector = (g) => BuildOuterGroup(
                                                    g,
                                                    p => p.ProductID,
                                                    tempSelector2);
                        }
                        else
                            if (groupField.Member == ("QuantityPerUnit"))
                            {
                                var tempSelector2 = tempSelector;
                                tempSelector = (g) => BuildOuterGroup(
                                                    g,
                                                    p => p.QuantityPerUnit,
                                                    tempSelector2);
                            }
                            else
                            {
                                if (groupField.Member == ("Discontinued"))
                                {
                                    var tempSelector2 = tempSelector;
                                    tempSelector = (g) => BuildOuterGroup(
                                                    g,
                                                    p => p.Discontinued,
                                                    tempSelector2);
                                }
                            }
                }
            }
            // Runs the composed selector on the page and materializes the top level; lower levels
            // were already listed by the builders.
            return tempSelector(data).ToList();
        }

        /// <summary>
        /// Groups by the key, marks each group as having subgroups, and fills its items by running
        /// the inner selector on that group's products and listing the result.
        /// </summary>
        private static IEnumerable<AggregateFunctionsGroup> BuildOuterGroup<U>(IEnumerable<Product> group, System.Func<Product, U> groupSelector, System.Func<IEnumerable<Product>, IEnumerable<AggregateFunctionsGroup>> subgroupSelector)
        {
            return group.GroupBy(groupSelector).Select(c => new AggregateFunctionsGroup
            {
                Key = c.Key,
                HasSubgroups = true,
                Items = subgroupSelector(c).ToList()
            });
        }

        /// <summary>
        /// Leaf level: each group's items come straight from innerSelector, which here lists the
        /// group's products; HasSubgroups is left unset.
        /// </summary>
        private static IEnumerable<AggregateFunctionsGroup> BuildInnerGroup<U>(IEnumerable<Product> group, System.Func<Product, U> groupSelector, System.Func<IEnumerable<Product>, IEnumerable> innerSelector)
        {
            return group.GroupBy(groupSelector).Select(i => new AggregateFunctionsGroup
            {
                Key = i.Key,
                Items = innerSelector(i)
            });
        }

        /// <summary>
        /// Pages are 1-based: page 3 with size 10 skips 20 rows and takes 10. With a page size of
        /// zero or less nothing is skipped, but Take still runs with that size and yields no rows.
        /// </summary>
        private static IQueryable<Product> ApplyPaging(int currentPage, int pageSize, IQueryable<Product> data)
        {
            if (pageSize > 0)
            {
                data = data.Skip((currentPage - 1) * pageSize);
            }

            data = data.Take(pageSize);
            return data;
        }
        /// <summary>
        /// Group members are ordered first, then the sort descriptors in their given order; a
        /// member outside the four recognized names adds no ordering.
        /// </summary>
        private static IQueryable<Product> ApplySorting(IQueryable<Product> data,
                                                  IList<GroupDescriptor> groupDescriptors,
                                                  IList<SortDescriptor> sortDescriptors)
        {

            if (groupDescriptors.Any())
            {
                // Each group descriptor issues its own OrderBy; visiting them from last to first
                // makes the first descriptor's call the final one.
                foreach (GroupDescriptor group in groupDescriptors.Reverse())
                {
                    // Any direction other than Ascending falls through to the descending branch
                    // below.
                    if (group.SortDirection == System.ComponentModel.ListSortDirection.Ascending)


                        switch (group.Member)
                        {
                            case ("ProductID"):
                                {
                                    data = data.OrderBy((product) => product.ProductID);
                                    break;
                                }
                            case ("ProductName"):
                                {
                                    data = data.OrderBy((product) => product.ProductName);
                                    break;
                                }
                            case ("Discontinued"):
                                {
                                    data = data.OrderBy((product) => product.Discontinued);
                                    break;
                                }

                            case ("QuantityPerUnit"):
                                {
                                    data = data.OrderBy((product) => product.QuantityPerUnit);
                                    break;
                                }
                        }
                    else


                        switch (group.Member)
                        {
                            case ("ProductID"):
                                {
                                    data = data.OrderByDescending((product) => product.ProductID);
                                    break;
                                }
                            case ("ProductName"):
                                {
                                    data = data.OrderByDescending((product) => product.ProductName);
                                    break;
                                }
                            case ("Discontinued"):
                                {
                                    data = data.OrderByDescending((product) => product.Discontinued);
                                    break;
                                }

                            case ("QuantityPerUnit"):
                                {
                                    data = data.OrderByDescending((product) => product.QuantityPerUnit);
                                    break;
                                }
                        }
                }
            }

            if (sortDescriptors.Any())
            {
                foreach (SortDescriptor descriptor in sortDescriptors)
                {
                    // Once the groups or an earlier sort have ordered the data, a sort only orders within them.
                    var ordered = data as IOrderedQueryable<Product>;
                    if (descriptor.SortDirection == System.ComponentModel.ListSortDirection.Ascending)


                        switch (descriptor.Member)
                        {
                            case ("ProductID"):
                                {
                                    // ThenBy adds a secondary key under the existing order;
                                    // OrderBy is used only when nothing has ordered the data yet.
                                    data = ordered != null ? ordered.ThenBy((product) => product.ProductID) : data.OrderBy((product) => product.ProductID);
                                    break;
                                }
                            case ("ProductName"):
                                {
                                    data = ordered != null ? ordered.ThenBy((product) => product.ProductName) : data.OrderBy((product) => product.ProductName);
                                    break;
                                }
                            case ("Discontinued"):
                                {
                                    data = ordered != null ? ordered.ThenBy((product) => product.Discontinued) : data.OrderBy((product) => product.Discontinued);
                                    break;
                                }

                            case ("QuantityPerUnit"):
                                {
                                    data = ordered != null ? ordered.ThenBy((product) => product.QuantityPerUnit) : data.OrderBy((product) => product.QuantityPerUnit);
                                    break;
                                }
                        }
                    else


                        switch (descriptor.Member)
                        {
                            case ("ProductID"):
                                {
                                    data = ordered != null ? ordered.ThenByDescending((product) => product.ProductID) : data.OrderByDescending((product) => product.ProductID);
                                    break;
                                }
                            case ("ProductName"):
                                {
                                    data = ordered != null ? ordered.ThenByDescending((product) => product.ProductName) : data.OrderByDescending((product) => product.ProductName);
                                    break;
                                }
                            case ("Discontinued"):
                                {
                                    data = ordered != null ? ordered.ThenByDescending((product) => product.Discontinued) : data.OrderByDescending((product) => product.Discontinued);
                                    break;
                                }

                            case ("QuantityPerUnit"):
                                {
                                    data = ordered != null ? ordered.ThenByDescending((product) => product.QuantityPerUnit) : data.OrderByDescending((product) => product.QuantityPerUnit);
                                    break;
                                }
                        }
                }
            }
            return data;
        }
    }
}
