using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Res.Entities
{
    /// <summary>
    /// A data resource: the adapter (AdapterType) that reads its instances and what the adapter
    /// reads (Descript). A selectable setting below 0 turns that kind of grant off.
    /// </summary>
    public class DataResource : AbstractEntity
    {
        public DataResource()
        {
            Functions = new List<Functions>();
            ResModuleRels = new List<ResModuleRel>();
        }

        [Key]
        public long ResourceId { get; set; }
        public string Name { get; set; }
        public string FullCode { get; set; }
        public string AdapterType { get; set; }
        public string AdapterName { get; set; }
        public string Descript { get; set; }
        public string ImageTarget { get; set; }
        public bool IsBuildin { get; set; }
        public int ColumnsSelectable { get; set; }
        public int ConditionSelectable { get; set; }
        public int InstanceSelectable { get; set; }

        [ScriptIgnore]
        public List<Functions> Functions { get; set; }
        public List<ResModuleRel> ResModuleRels { get; set; }
    }

    /// <summary>
    /// Relates a resource to a module.
    /// </summary>
    public class ResModuleRel : AbstractEntity
    {
        public string ModuleCode { get; set; }

        [ScriptIgnore]
        public DataResource DataResource { get; set; }
    }

    /// <summary>
    /// A node of the resource tree or a row of a resource query.
    /// </summary>
    public class ResQueryItem
    {
        public long id { get; set; }
        public string FullCode { get; set; }
        public string name { get; set; }
        public int subtype { get; set; }
        public bool leaf { get; set; }
        public bool IsChecked { get; set; }
    }
}
