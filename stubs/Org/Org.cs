// Stand-in for the maker's platform (VALRELIO.Org): the organisation's units and users.
using System.ComponentModel.DataAnnotations;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Org.Entities
{
    /// <summary>
    /// A department, user, role or role group; UnitType is 1, 2, 4 or 8 in that order, and a
    /// unit hangs under its ParentID (0 for a root).
    /// </summary>
    public class OrgUnit : AbstractEntity
    {
        [Key]
        public long ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int UnitType { get; set; }
        public long ParentID { get; set; }
    }

    /// <summary>
    /// A user's relation to the organisation, by which the user signs in.
    /// </summary>
    public class UserRelQuery : AbstractEntity
    {
        [Key]
        public long UserRelId { get; set; }
        public long UserId { get; set; }
    }
}

namespace VALRELIO.Org.Services
{
    using VALRELIO.Org.Entities;

    /// <summary>
    /// Every org unit.
    /// </summary>
    public interface IDeptService : IEntityService<OrgUnit>
    {
    }

    public class DeptService : EntityService<OrgUnit>, IDeptService
    {
    }
}

namespace VALRELIO.Org
{
    /// <summary>
    /// The query service "VALRELIO.Org.UserRelQuery".
    /// </summary>
    public class UserRelQuery : EntityService<Entities.UserRelQuery>
    {
    }
}
