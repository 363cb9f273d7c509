/*
 * Gives LINQ to SQL access to the Products table of the Northwind database through attribute-based
 * mapping. The parameterless constructor, which the controller uses, takes its connection string
 * from configuration.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace TelerikMvcApplication3.Models
{
    [Database(Name = "Northwind")]
    public class NorthwindDataContext : DataContext
    {
        /// <summary>
        /// Shared by every constructor that is not handed its own mapping source.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        /// <summary>
        /// Reads the NorthwindConnectionString entry; if that entry is absent, the indexer returns
        /// null and construction throws.
        /// </summary>
        public NorthwindDataContext()
            : base(System.Configuration.ConfigurationManager.ConnectionStrings["NorthwindConnectionString"].ConnectionString, mappingSource)
        {
        }

        public NorthwindDataContext(string connection)
            : base(connection, mappingSource)
        {
        }

        public NorthwindDataContext(IDbConnection connection)
            : base(connection, mappingSource)
        {
        }
        public NorthwindDataContext(string connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public NorthwindDataContext(IDbConnection connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public Table<Product> Products
        {
            get
            {
                // Returns the table as a deferred query; nothing runs against the database until
                // it is enumerated.
                return this.GetTable<Product>();
            }
        }
    }
}
