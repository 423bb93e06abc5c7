// Stand-in for the maker's platform (VALRELIO.Services): the application's module tree.
using System.ComponentModel.DataAnnotations;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Services.Common.Entities
{
    /// <summary>
    /// A module; a child's FullCode is its parent's FullCode, a dot and its own code.
    /// </summary>
    public class ModuleTree : AbstractEntity
    {
        [Key]
        public long ID { get; set; }
        public string Name { get; set; }
        public string FullCode { get; set; }
        public string FullName { get; set; }
    }
}

namespace VALRELIO.Services.Common.Services
{
    using VALRELIO.Services.Common.Entities;

    public interface IModuleTreeService : IEntityService<ModuleTree>
    {
    }

    public class ModuleTreeService : EntityService<ModuleTree>, IModuleTreeService
    {
    }
}
