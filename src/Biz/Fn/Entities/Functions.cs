using System.ComponentModel.DataAnnotations;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Fn.Entities
{
    /// <summary>
    /// An application function, registered under a module, with the data resource it works on.
    /// </summary>
    public class Functions : AbstractEntity
    {
        [Key]
        public long FunctionId { get; set; }
        public string FullCode { get; set; }
        public string DisplayName { get; set; }
        public string ModuleCode { get; set; }
        public bool IsBuildin { get; set; }
        public Label Label { get; set; }
        public DataResource Resource { get; set; }
        public FnGroup FnGroup { get; set; }
    }

    /// <summary>
    /// A group of functions; Code is the code of the module it belongs to.
    /// </summary>
    public class FnGroup : AbstractEntity
    {
        [Key]
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public DataResource Resource { get; set; }
    }

    /// <summary>
    /// A node of the function tree or a row of a function query; type is an OptType.
    /// </summary>
    public class FuncQueryItem
    {
        public long id { get; set; }
        public string FullCode { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public int subtype { get; set; }
        public bool leaf { get; set; }
        public bool checkable { get; set; }
        public bool IsChecked { get; set; }
    }
}
