/*
 * Maps rows of the Products table for LINQ to SQL, with ProductID as the primary key and
 * ProductName required to be non-null.
 */
using System.Data.Linq.Mapping;

namespace TelerikMvcApplication3.Models
{
    [Table(Name = "Products")]
    public class Product
    {
        [Column(IsPrimaryKey = true)]
        public int ProductID { get; set; }

        [Column(CanBeNull = false)]
        public string ProductName { get; set; }

        [Column]
        public string QuantityPerUnit { get; set; }

        [Column]
        public bool Discontinued { get; set; }
    }
}
