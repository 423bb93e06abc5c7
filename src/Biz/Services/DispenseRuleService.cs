/*
 * Keeps each user's dispense rules, which list the module codes and org unit IDs that user's range
 * covers, and reads them for the session's user. GetCurrentDispense merges a user's rules into one
 * DispenseRange. SetDispenseRange copies the caller's range to other users, and
 * GetCurrentDispenseOrgUnits checks org units against it by walking up the ParentID chain. Writes
 * go through RegDispense and BatchDelete inside EntityStore.Atomic. Org units come from
 * IDeptService and modules from IModuleTreeService, both resolved through ServiceFactory on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Res.Entities;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Services.Common.Services;

namespace VALRELIO.Auth.Biz.Services
{
    public class DispenseRuleService : EntityService<DispenseRule>, IDispenseRuleService
    {
        /// <summary>
        /// User "0" has everything; any other user the union of their rules.
        /// </summary>
        public DispenseRange GetCurrentDispense()
        {
            // UserID is compared as text, so the rules' numeric UserIds are turned into strings
            // below.
            string user = SessionContext.Current.UserID;
            if (user == "0")
            {
                return new DispenseRange { DisOptAll = true, DisObjectAll = true };
            }
            // A user without rules gets both flags false and two empty lists.
            List<DispenseRule> rules = GetList().Where(r => r.UserId.ToString() == user).ToList();
            // Codes and unit IDs may repeat across rules. That adds no duplicates, because the
            // module and unit lists are filtered against these codes and IDs rather than built
            // from them, and a code or ID with no match is dropped.
            List<string> codes = rules.SelectMany(r => r.ModuleCodes).ToList();
            List<long> units = rules.SelectMany(r => r.OrgUnitIds).ToList();
            // A flag is set if any one rule sets it. For example, rules {DisOptAll=false, codes
            // [A]} and {DisOptAll=true} give DisOptAll true plus module A.
            return new DispenseRange
            {
                DisOptAll = rules.Any(r => r.DisOptAll),
                DisObjectAll = rules.Any(r => r.DisObjectAll),
                OptRangeList = ServiceFactory.GetService<IModuleTreeService>().GetList().Where(m => codes.Contains(m.FullCode)).ToList(),
                ObjRangeList = ServiceFactory.GetService<IDeptService>().GetList().Where(o => units.Contains(o.ID)).ToList()
            };
        }

        /// <summary>
        /// The rules covering FuncModuleFullCode (all operations, the module, or with ContainChild
        /// a module under it) whose module codes or user name hold Filter, by Id.
        /// </summary>
        public IPagedList GetPageListByPoco(FuncPerCondition condition, int pageSize, int pageIndex, bool needCount)
        {
            string code = condition.FuncModuleFullCode, text = condition.Filter;
            // Users are looked up among the org units by ID, so the text filter can match a rule
            // by its user's name.
            Dictionary<long, string> names = ServiceFactory.GetService<IDeptService>().GetList().ToDictionary(o => o.ID, o => o.Name);
            // The query stays deferred: the filters below stack onto it, and PagedList enumerates
            // it.
            IEnumerable<DispenseRule> rules = GetList().OrderBy(r => r.Id);
            if (!string.IsNullOrEmpty(code))
            {
                // A rule with DisOptAll covers every module, so it passes whatever code is asked
                // for.
                rules = rules.Where(r => r.DisOptAll || r.ModuleCodes.Any(condition.HasModule));
            }
            if (!string.IsNullOrEmpty(text))
            {
                // Contains is ordinal and case sensitive. A rule whose user has no org unit, or
                // whose name is null, can still pass on its module codes.
                rules = rules.Where(r => r.ModuleCodes.Any(c => c.Contains(text)) || names.TryGetValue(r.UserId, out string name) && name != null && name.Contains(text));
            }
            return new PagedList<DispenseRule>(rules, pageSize, pageIndex);
        }

        /// <summary>
        /// Inserts the rules without an Id and updates the others, all or none.
        /// </summary>
        public void RegDispense(DispenseRule[] rules)
        {
            // Atomic lets one failing save undo the saves before it.
            EntityStore.Atomic(() => Array.ForEach(rules, SaveChanges));
        }

        /// <summary>
        /// True when any rule was deleted.
        /// </summary>
        bool IDispenseRuleService.BatchDelete(long[] ids)
        {
            // Inside this explicit implementation, BatchDelete resolves to the inherited method,
            // which returns how many rows were deleted. This turns that count into the bool the
            // interface asks for.
            return BatchDelete(ids) > 0;
        }

        public void SetDispenseRange(SetDispenseCmdData data, bool merge)
        {
            // The caller's range is read once, before the transaction, and the same range goes to
            // every listed user.
            DispenseRange range = GetCurrentDispense();
            EntityStore.Atomic(() =>
            {
                // Without merge, the users' old rules are deleted so only the new one remains.
                // With merge they stay, and GetCurrentDispense later unions old and new.
                if (!merge)
                {
                    BatchDelete(GetList().Where(r => data.UserIds.Contains(r.UserId)).Select(r => r.Id).ToArray());
                }
                // Each new rule has no Id, so RegDispense inserts it. The range is stored as
                // module codes and org unit IDs, not as the objects themselves.
                RegDispense(data.UserIds.Select(u => new DispenseRule
                {
                    UserId = u,
                    DisOptAll = range.DisOptAll,
                    ModuleCodes = range.OptRangeList.Select(m => m.FullCode).ToList(),
                    DisObjectAll = range.DisObjectAll,
                    OrgUnitIds = range.ObjRangeList.Select(o => o.ID).ToList()
                }).ToArray());
            });
        }

        /// <summary>
        /// Those of objs that are, or lie under (by the stored ParentID chain), an org unit of the
        /// current range; all of them with DisObjectAll.
        /// </summary>
        public OrgUnit[] GetCurrentDispenseOrgUnits(OrgUnit[] objs)
        {
            DispenseRange range = GetCurrentDispense();
            if (range.DisObjectAll)
            {
                // The same array comes back unfiltered.
                return objs;
            }
            HashSet<long> roots = new HashSet<long>(range.ObjRangeList.Select(o => o.ID));
            // The ParentID of every org unit, so ancestors that are not in objs are found too.
            Dictionary<long, long> parents = ServiceFactory.GetService<IDeptService>().GetList().ToDictionary(o => o.ID, o => o.ParentID);
            return objs.Where(o =>
            {
                HashSet<long> seen = new HashSet<long>();
                // The walk ends at ParentID 0, at an ID already seen (a cycle in the stored
                // parents), or at an ID missing from parents, because TryGetValue then sets id to
                // 0. For example, with 7→3, 3→0 and roots {3}: 7 fails, id becomes 3, and 3
                // matches.
                for (long id = o.ID; id != 0 && seen.Add(id); parents.TryGetValue(id, out id))
                {
                    if (roots.Contains(id)) return true;
                }
                return false;
            }).ToArray();
        }
    }
}
