/*
 * Keeps the rules that grant an org object, named by ObjID and ObjType, a function or a function
 * group. Register makes new rules, while suspend, audit and the accredit methods all go through
 * Change, which loads the rules by id with Rules, edits each and stores them inside one
 * EntityStore.Atomic call. GetPageListByPoco loads the module tree and every org unit once, then
 * filters and maps the rules to OptRuleQuery rows in memory, with Resource and ModuleCode taking
 * the function's data before the group's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.BizException;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Biz.FnRes.Entities;
using VALRELIO.Auth.Biz.Quary;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;

namespace VALRELIO.Auth.Biz.Fn.Per.Services
{
    public class OptRuleService : EntityService<OptRule>, IOptRuleService
    {
        public RegRuleRetVal RegRules(RegParam param)
        {
            // Both entry points share Register; this one wraps the new ids in a RegRuleRetVal.
            return new RegRuleRetVal { RuleIds = Register(param) };
        }

        public long[] RegAndAccredit(RegParam param)
        {
            return Register(param);
        }

        /// <summary>
        /// Makes, all or none, the rules of param that do not exist yet (same org object and same
        /// function or group), each with copies of param.Details; an unknown function or group
        /// gives INVALID_PARAMS.
        /// </summary>
        long[] Register(RegParam param)
        {
            // Filled inside the atomic block and read only after it returns normally.
            List<long> ids = new List<long>();
            EntityStore.Atomic(() =>
            {
                foreach (OguParams ogu in param.Ogus)
                {
                    foreach (OptParam opt in param.funcs)
                    {
                        // Any Type other than FnGroup, Module included, is looked up as a
                        // function.
                        bool group = opt.Type == OptType.FnGroup;
                        // An existing rule for the same object and the same function or group id
                        // makes this pair be skipped, so the result holds only the ids of rules
                        // made by this call.
                        if (GetList().Any(r => r.ObjID == ogu.ObjID && r.ObjType == ogu.ObjType && (group ? r.FnGroup != null && r.FnGroup.Id == opt.ID : r.Functions != null && r.Functions.FunctionId == opt.ID)))
                        {
                            continue;
                        }
                        var rule = new OptRule
                        {
                            ObjID = ogu.ObjID,
                            ObjType = ogu.ObjType,
                            Functions = group ? null : ServiceFactory.GetService<IFunctionsService>().GetEntity(opt.ID),
                            FnGroup = group ? ServiceFactory.GetService<IFnGroupService>().GetEntity(opt.ID) : null,
                            IsAll = param.isAll,
                            IsDefRes = param.isDefRes,
                            Inherit = param.IsInherit,
                            OptRuleDetails = param.Details
                        };
                        // Neither lookup gave an entity; the throw leaves the atomic block, so no
                        // ids come back.
                        if (rule.Functions == null && rule.FnGroup == null)
                        {
                            throw new AuthBizException(AuthBizException.INVALID_PARAMS);
                        }
                        // The id that InsertEntity returns is what the caller gets back.
                        ids.Add(InsertEntity(rule));
                    }
                }
            });
            return ids.ToArray();
        }

        public DataResource[] GetResourceByRuleIDS(long[] ids)
        {
            // Rules without a function or group add nothing; of resources sharing a ResourceId
            // only the first met is kept.
            return Rules(ids).Select(Resource).Where(r => r != null).GroupBy(r => r.ResourceId).Select(g => g.First()).ToArray();
        }

        /// <summary>
        /// The rules that criteria matches whose module (the function's ModuleCode or the group's
        /// Code) is condition.FuncModuleFullCode, or with ContainChild lies under it, and whose
        /// function or group name or org object name holds condition.Filter; by RuleId.
        /// </summary>
        public IPagedList GetPageListByPoco(Criteria criteria, FuncPerCondition condition, int pageSize, int pageIndex, bool needCount)
        {
            string code = condition.FuncModuleFullCode, text = condition.Filter;
            IList<ModuleTree> modules = ServiceFactory.GetService<IModuleTreeService>().GetList();
            // Keyed by ID for the lookups in Row and FullName; ToDictionary throws when two units
            // share an ID.
            Dictionary<long, OrgUnit> units = ServiceFactory.GetService<IDeptService>().GetList().ToDictionary(o => o.ID);
            IEnumerable<OptRule> rules = GetEntityList(criteria);
            if (!string.IsNullOrEmpty(code))
            {
                // The module test runs before mapping; e.g. with code "A.B" and ContainChild,
                // "A.B.C" passes and "A.BC" does not.
                rules = rules.Where(r => condition.HasModule(ModuleCode(r)));
            }
            IEnumerable<OptRuleQuery> rows = rules.Select(r => Row(r, modules, units));
            if (!string.IsNullOrEmpty(text))
            {
                // A case-sensitive substring test against the operation name and whichever org
                // name Row filled for the rule's ObjType.
                rows = rows.Where(q => new[] { q.OptName, q.UserRel_OrgUser_Name, q.Dept_Name, q.Role_Name, q.RoleGroup_Name }.Any(s => s != null && s.Contains(text)));
            }
            return new PagedList<OptRuleQuery>(rows, pageSize, pageIndex);
        }

        public int BatchDelRule(long[] ids)
        {
            return BatchDelete(ids);
        }

        public int BatchSuspendRule(long[] ids, bool isSuspend)
        {
            // Counts only the rules found, so ids that match no rule are not counted.
            return Change(ids, r => r.Suspend = isSuspend).Length;
        }

        public long[] AuditPermit(long[] ids)
        {
            return Change(ids, r => r.IsAudited = true);
        }

        public bool SingleAccredit(AccreditInfo info, OptRuleDetail[] details)
        {
            return BatchAccredit(info, details);
        }

        /// <summary>
        /// Replaces the details of the rules info.RuleIds names with copies of details (none when
        /// null) and stores info's type and key names on them; false when no rule was found.
        /// </summary>
        public bool BatchAccredit(AccreditInfo info, OptRuleDetail[] details)
        {
            return Change(info.RuleIds, r =>
            {
                // Null details leave the rule with no details.
                r.OptRuleDetails = (details ?? new OptRuleDetail[0]).ToList();
                r.TypeName = info.TypeName;
                r.KeyName = info.KeyName;
            }).Length > 0;
        }

        public bool BatchValueAccredit(long[] ids, string ruleData, string ruleXml, bool isAll, bool isDefRes, bool isSetResRange, bool isInherit, int valType)
        {
            // Stores the value-range settings wholesale on each found rule; true when at least one
            // rule was found.
            return Change(ids, r =>
            {
                r.RuleData = ruleData;
                r.RuleXml = ruleXml;
                r.IsAll = isAll;
                r.IsDefRes = isDefRes;
                r.IsSetResRange = isSetResRange;
                r.Inherit = isInherit;
                r.ValType = valType;
            }).Length > 0;
        }

        List<OptRule> Rules(long[] ids)
        {
            // One query with an In filter on RuleId loads all the rules of ids.
            return GetEntityList(new Criteria().SetFilter(Filter.In("RuleId", ids))).ToList();
        }

        /// <summary>
        /// Changes and stores, all or none, the rules of ids that exist; returns their ids.
        /// </summary>
        long[] Change(long[] ids, Action<OptRule> change)
        {
            // The rules are read before the atomic block; ids with no rule are left out of both
            // the change and the result.
            List<OptRule> rules = Rules(ids);
            EntityStore.Atomic(() => rules.ForEach(r =>
            {
                change(r);
                UpdateEntity(r);
            }));
            return rules.Select(r => r.RuleId).ToArray();
        }

        static DataResource Resource(OptRule r)
        {
            // A rule with both a function and a group takes the function's resource.
            return r.Functions != null ? r.Functions.Resource : r.FnGroup != null ? r.FnGroup.Resource : null;
        }

        static string ModuleCode(OptRule r)
        {
            return r.Functions != null ? r.Functions.ModuleCode : r.FnGroup != null ? r.FnGroup.Code : null;
        }

        static OptRuleQuery Row(OptRule r, IList<ModuleTree> modules, Dictionary<long, OrgUnit> units)
        {
            // With no resource a new DataResource is used, so the reads below need no null check
            // and the row gets the default ResourceId and null names.
            DataResource res = Resource(r) ?? new DataResource();
            string module = ModuleCode(r);
            // The row's type is Funcs only when the rule has a function; otherwise it is FnGroup,
            // even with neither set, and the resource goes to the group columns.
            bool fn = r.Functions != null;
            var q = new OptRuleQuery
            {
                RuleId = r.RuleId,
                Inherit = r.Inherit,
                IsAll = r.IsAll,
                IsAudited = r.IsAudited,
                Suspend = r.Suspend,
                Status = r.Status,
                ModuleTree_Name = modules.Where(m => m.FullCode == module).Select(m => m.Name).FirstOrDefault(),
                OptName = fn ? r.Functions.DisplayName : r.FnGroup != null ? r.FnGroup.Name : null,
                OptType = (int)(fn ? OptType.Funcs : OptType.FnGroup),
                ResourceId = res.ResourceId,
                ObjectType = (int)r.ObjType
            };
            if (fn)
            {
                q.Resource_Name = res.Name;
                q.Resource_AdapterType = res.AdapterType;
            }
            else
            {
                q.GroupResourceName = res.Name;
                q.GrpResAdapterType = res.AdapterType;
            }
            OrgUnit o, parent;
            // An object not among the org units gives a row without a code or org names.
            if (!units.TryGetValue(r.ObjID, out o))
            {
                return q;
            }
            q.ObjCode = o.Code;
            // The parent is looked up once for the role and role group cases; a missing one leaves
            // parent, and so its name, null.
            units.TryGetValue(o.ParentID, out parent);
            switch (r.ObjType)
            {
                case OguType.User:
                    q.UserRel_OrgUser_Name = o.Name;
                    // A user's path starts at its parent unit, while a department's path below
                    // includes the department itself.
                    q.UserFullDeptName = FullName(o.ParentID, units);
                    break;
                case OguType.Dept:
                    q.Dept_Name = o.Name;
                    q.DeptFullDeptName = FullName(o.ID, units);
                    break;
                case OguType.Role:
                    q.Role_Name = o.Name;
                    q.RoleParentGroupName = parent == null ? null : parent.Name;
                    break;
                case OguType.RoleGroup:
                    q.RoleGroup_Name = o.Name;
                    q.RoleGroup_ParentGroupName = parent == null ? null : parent.Name;
                    break;
            }
            return q;
        }

        /// <summary>
        /// The names of the org unit id and the units above it, from the root down, joined by "/".
        /// </summary>
        static string FullName(long id, Dictionary<long, OrgUnit> units)
        {
            List<string> names = new List<string>();
            OrgUnit o;
            // The count guard caps the walk at one step per unit, so a ParentID cycle cannot loop
            // forever; e.g. units 1 "A" (parent 0) and 2 "B" (parent 1) with id 2 give "A/B",
            // stopping when 0 is not found.
            while (names.Count < units.Count && units.TryGetValue(id, out o))
            {
                names.Insert(0, o.Name);
                id = o.ParentID;
            }
            return string.Join("/", names);
        }
    }
}
