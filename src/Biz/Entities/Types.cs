using System;

namespace VALRELIO.Auth.Biz.Entities
{
    /// <summary>
    /// What a node or a rule stands for.
    /// </summary>
    [Flags]
    public enum OptType
    {
        Funcs = 1,
        FnGroup = 2,
        Module = 8
    }

    /// <summary>
    /// Kinds of org object, the same numbers as the org units' UnitType.
    /// </summary>
    [Flags]
    public enum OguType
    {
        Dept = 1,
        User = 2,
        Role = 4,
        RoleGroup = 8
    }

    /// <summary>
    /// An org object that a rule is made for.
    /// </summary>
    public class OguParams
    {
        public long ObjID { get; set; }
        public OguType ObjType { get; set; }
    }

    /// <summary>
    /// The adapter of the resource that a grant is for.
    /// </summary>
    public class AdapterInfo
    {
        public string Type { get; set; }
        public string Descript { get; set; }
    }

    /// <summary>
    /// The rules or templates (RuleIds) that a grant of instances applies to.
    /// </summary>
    public class AccreditInfo
    {
        public AdapterInfo Adapter { get; set; }
        public string TypeName { get; set; }
        public string KeyName { get; set; }
        public long[] RuleIds { get; set; }
    }

    /// <summary>
    /// A range of numbers; each end applies when enabled.
    /// </summary>
    public class LongRange
    {
        public bool EnableBegin { get; set; }
        public long BeginVal { get; set; }
        public bool EnableEnd { get; set; }
        public long EndVal { get; set; }
    }

    /// <summary>
    /// A range of dates; each end applies when enabled.
    /// </summary>
    public class DateRange
    {
        public bool EnableBegin { get; set; }
        public DateTime BeginDate { get; set; }
        public bool EnableEnd { get; set; }
        public DateTime EndDate { get; set; }
    }
}
