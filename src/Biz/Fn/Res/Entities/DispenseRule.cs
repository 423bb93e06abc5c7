using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Fn.Res.Entities
{
    /// <summary>
    /// Gives one org user (UserId) a range to administer: the modules by FullCode, or all
    /// operations, and the org units, or all objects.
    /// </summary>
    public class DispenseRule : AbstractEntity
    {
        public DispenseRule()
        {
            ModuleCodes = new List<string>();
            OrgUnitIds = new List<long>();
        }

        [Key]
        public long Id { get; set; }
        public long UserId { get; set; }
        public bool DisOptAll { get; set; }
        public List<string> ModuleCodes { get; set; }
        public bool DisObjectAll { get; set; }
        public List<long> OrgUnitIds { get; set; }
    }

    /// <summary>
    /// The users that are given the current user's range.
    /// </summary>
    public class SetDispenseCmdData
    {
        public long[] UserIds { get; set; }
    }
}
