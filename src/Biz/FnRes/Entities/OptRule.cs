using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.FnRes.Entities
{
    /// <summary>
    /// A function permission rule: an org object may use a function or a function group, on
    /// all of its resource (IsAll), on chosen instances (OptRuleDetails) or on a value range
    /// (RuleData).
    /// </summary>
    public class OptRule : AbstractEntity
    {
        public OptRule()
        {
            OptRuleDetails = new List<OptRuleDetail>();
        }

        [Key]
        public long RuleId { get; set; }
        public long ObjID { get; set; }
        public OguType ObjType { get; set; }
        public Functions Functions { get; set; }
        public FnGroup FnGroup { get; set; }
        public bool IsAll { get; set; }
        public bool IsDefRes { get; set; }
        public bool IsSetResRange { get; set; }
        public bool Inherit { get; set; }
        public bool Suspend { get; set; }
        public bool IsAudited { get; set; }
        public int Status { get; set; }
        public int ValType { get; set; }
        public string RuleData { get; set; }
        public string RuleXml { get; set; }
        public string TypeName { get; set; }
        public string KeyName { get; set; }
        public List<OptRuleDetail> OptRuleDetails { get; set; }
    }

    public class OptRuleDetail : RuleDetails
    {
    }

    /// <summary>
    /// A function (Funcs) or function group (FnGroup) that rules are made for.
    /// </summary>
    public class OptParam
    {
        public long ID { get; set; }
        public OptType Type { get; set; }
    }

    public class RegParam
    {
        public RegParam()
        {
            Ogus = new List<OguParams>();
            funcs = new List<OptParam>();
            Details = new List<OptRuleDetail>();
        }

        public List<OguParams> Ogus { get; set; }
        public List<OptParam> funcs { get; set; }
        public List<OptRuleDetail> Details { get; set; }
        public bool isAll { get; set; }
        public bool isDefRes { get; set; }
        public bool IsInherit { get; set; }
    }

    public class RegRuleRetVal
    {
        /// <summary>
        /// The rules made; those that existed already are left out.
        /// </summary>
        public long[] RuleIds { get; set; }
    }
}
