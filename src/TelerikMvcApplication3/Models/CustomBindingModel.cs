/*
 * Carries the grid's page of rows, which tests read as products or groups.
 */
using System.Collections;

namespace TelerikMvcApplication3.Models
{
    public class CustomBindingModel
    {
        public IEnumerable Items { get; set; }
    }
}
