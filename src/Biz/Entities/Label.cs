using System.ComponentModel.DataAnnotations;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Entities
{
    /// <summary>
    /// A label for functions; inner labels are the system's own.
    /// </summary>
    public class Label : AbstractEntity
    {
        [Key]
        public long LabelId { get; set; }
        public string LabelName { get; set; }
        public bool LabelIsinner { get; set; }
    }
}
