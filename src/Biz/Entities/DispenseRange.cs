using System.Collections.Generic;
using VALRELIO.Org.Entities;
using VALRELIO.Services.Common.Entities;

namespace VALRELIO.Auth.Biz.Entities
{
    /// <summary>
    /// The modules (operations) and org units (objects) a user may administer.
    /// </summary>
    public class DispenseRange
    {
        public DispenseRange()
        {
            OptRangeList = new List<ModuleTree>();
            ObjRangeList = new List<OrgUnit>();
        }

        public bool DisOptAll { get; set; }
        public bool DisObjectAll { get; set; }
        public List<ModuleTree> OptRangeList { get; set; }
        public List<OrgUnit> ObjRangeList { get; set; }
    }
}
