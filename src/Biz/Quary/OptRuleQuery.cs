namespace VALRELIO.Auth.Biz.Quary
{
    /// <summary>
    /// A function permission rule as listed: the rule with the names of its function or group,
    /// resource, module and org object.
    /// </summary>
    public class OptRuleQuery
    {
        public long RuleId { get; set; }
        public bool Inherit { get; set; }
        public bool IsAll { get; set; }
        public bool IsAudited { get; set; }
        public bool Suspend { get; set; }
        public int Status { get; set; }
        public string ModuleTree_Name { get; set; }
        public string OptName { get; set; }
        public int OptType { get; set; }
        public long ResourceId { get; set; }
        public string Resource_Name { get; set; }
        public string Resource_AdapterType { get; set; }
        public string GroupResourceName { get; set; }
        public string GrpResAdapterType { get; set; }
        public int ObjectType { get; set; }
        public string ObjCode { get; set; }
        public string UserRel_OrgUser_Name { get; set; }
        public string UserFullDeptName { get; set; }
        public DictItem LinkUser_Sex { get; set; }
        public string Dept_Name { get; set; }
        public string DeptFullDeptName { get; set; }
        public DictItem Dept_NodeType { get; set; }
        public string Role_Name { get; set; }
        public string RoleParentGroupName { get; set; }
        public string RoleGroup_Name { get; set; }
        public string RoleGroup_ParentGroupName { get; set; }
    }

    /// <summary>
    /// An entry of a code list.
    /// </summary>
    public class DictItem
    {
        public string Name { get; set; }
    }
}
