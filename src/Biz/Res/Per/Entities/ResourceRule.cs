using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Res.Per.Entities
{
    /// <summary>
    /// A resource permission rule: an org object may use a resource, all of it (IsAll), chosen
    /// instances (ResRuleDetails) or a value range (RuleData).
    /// </summary>
    public class ResourceRule : AbstractEntity
    {
        public ResourceRule()
        {
            ResRuleDetails = new List<ResRuleDetails>();
        }

        [Key]
        public long RuleId { get; set; }
        public long ObjID { get; set; }
        public OguType ObjType { get; set; }
        public DataResource Resource { get; set; }
        public bool IsAll { get; set; }
        public long LabelId { get; set; }
        public bool IsDefault { get; set; }
        public bool Inherit { get; set; }
        public bool Suspend { get; set; }
        public string RuleData { get; set; }
        public string RuleXml { get; set; }
        public string KeyName { get; set; }
        public List<ResRuleDetails> ResRuleDetails { get; set; }
    }

    public class ResRuleDetails : RuleDetails
    {
    }

    /// <summary>
    /// A resource that rules are made for.
    /// </summary>
    public class ResParams
    {
        public long ID { get; set; }
    }
}
