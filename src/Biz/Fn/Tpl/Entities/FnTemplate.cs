/*
 * An entity for a module's function template: a key Id, a name, the module's code and a full code.
 */
using System.ComponentModel.DataAnnotations;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Fn.Tpl.Entities
{
    /// <summary>
    /// A function template of a module.
    /// </summary>
    public class FnTemplate : AbstractEntity
    {
        [Key]
        public long Id { get; set; }
        public string Name { get; set; }
        public string ModuleCode { get; set; }
        public string FullCode { get; set; }
    }
}
