/*
 * Base class giving derived models Add, Update, Delete and Archived flags and a nullable
 * SortOrder.
 */
namespace LorreLio.Models
{
    public class BaseEntity
    {
        public bool Archived { get; set; }
        public bool Add { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public int? SortOrder { get; set; }
    }
}
