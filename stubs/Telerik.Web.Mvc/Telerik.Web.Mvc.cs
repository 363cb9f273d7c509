// Stand-in for Telerik Extensions for ASP.NET MVC (Telerik.Web.Mvc), which no registry here serves:
// only the members TelerikMvcApplication3 calls, written from its callers.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;
using Telerik.Web.Mvc.Extensions;

namespace Telerik.Web.Mvc
{
    public class SortDescriptor
    {
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupDescriptor : SortDescriptor
    {
    }

    public class GridCommand
    {
        public GridCommand()
        {
            Page = 1;
            PageSize = 10;
            SortDescriptors = new List<SortDescriptor>();
            GroupDescriptors = new List<GroupDescriptor>();
        }

        public int Page { get; set; }
        public int PageSize { get; set; }
        public IList<SortDescriptor> SortDescriptors { get; set; }
        public IList<GroupDescriptor> GroupDescriptors { get; set; }
    }

    // Binds the action's GridCommand parameter from the grid's request keys GridName-page, -size, -orderBy and -groupBy.
    public class GridActionAttribute : ActionFilterAttribute
    {
        public string GridName { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            int page, size;
            var command = new GridCommand
            {
                Page = int.TryParse(request[GridName + "-page"], out page) ? page : 1,
                PageSize = int.TryParse(request[GridName + "-size"], out size) ? size : 0,
                SortDescriptors = request[GridName + "-orderBy"].ToDescriptors<SortDescriptor>(),
                GroupDescriptors = request[GridName + "-groupBy"].ToDescriptors<GroupDescriptor>()
            };
            foreach (var parameter in filterContext.ActionDescriptor.GetParameters().Where(p => p.ParameterType == typeof(GridCommand)))
            {
                filterContext.ActionParameters[parameter.ParameterName] = command;
            }
        }
    }
}

namespace Telerik.Web.Mvc.Extensions
{
    public static class DescriptorExtensions
    {
        // Reads "Member-asc~Member-desc".
        public static IList<T> ToDescriptors<T>(this string value) where T : SortDescriptor, new()
        {
            return (value ?? "").Split(new[] { '~' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(d => new T
                {
                    Member = d.Split('-')[0],
                    SortDirection = d.EndsWith("-desc") ? ListSortDirection.Descending : ListSortDirection.Ascending
                })
                .ToList();
        }
    }
}

namespace Telerik.Web.Mvc.Infrastructure
{
    public class AggregateFunctionsGroup
    {
        public object Key { get; set; }
        public bool HasSubgroups { get; set; }
        public IEnumerable Items { get; set; }
    }
}
