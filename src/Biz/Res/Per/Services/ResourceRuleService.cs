using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.BizException;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Per.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Per.Services
{
    public class ResourceRuleService : EntityService<ResourceRule>, IResourceRuleService
    {
        /// <summary>
        /// The rules, by RuleId, whose resource relates to FuncModuleFullCode (with ContainChild
        /// also to a module under it) and whose resource name or full code holds Filter.
        /// </summary>
        public IPagedList GetPageListByPoco(FuncPerCondition condition, int pageSize, int pageIndex, bool needCount)
        {
            string code = condition.FuncModuleFullCode, text = condition.Filter;
            IEnumerable<ResourceRule> rules = GetList().OrderBy(r => r.RuleId);
            if (!string.IsNullOrEmpty(code))
            {
                rules = rules.Where(r => r.Resource.ResModuleRels.Any(m => condition.HasModule(m.ModuleCode)));
            }
            if (!string.IsNullOrEmpty(text))
            {
                rules = rules.Where(r => (r.Resource.Name ?? "").Contains(text) || (r.Resource.FullCode ?? "").Contains(text));
            }
            return new PagedList<ResourceRule>(rules, pageSize, pageIndex);
        }

        /// <summary>
        /// Makes a rule for each org object and each resource, but none that exists already (as
        /// the function rules); returns the new ids. An unknown resource is refused.
        /// </summary>
        public long[] RegRules(OguParams[] ogus, IList<OguParams> moreOgus, ResParams[] resources, IList<ResParams> moreResources, bool isAll, long labelId, bool isDefault, bool isInherit)
        {
            IDataResourceService resSvc = ServiceFactory.GetService<IDataResourceService>();
            List<DataResource> res = resources.Concat(moreResources ?? new ResParams[0]).Select(p => resSvc.GetEntity(p.ID)).ToList();
            if (res.Contains(null))
            {
                throw new AuthBizException(AuthBizException.INVALID_PARAMS);
            }
            List<ResourceRule> all = GetList().ToList();
            var ids = new List<long>();
            foreach (OguParams o in ogus.Concat(moreOgus ?? new OguParams[0]))
            {
                foreach (DataResource r in res)
                {
                    if (!all.Any(x => x.ObjID == o.ObjID && x.ObjType == o.ObjType && x.Resource.ResourceId == r.ResourceId))
                    {
                        var rule = new ResourceRule { ObjID = o.ObjID, ObjType = o.ObjType, Resource = r, IsAll = isAll, LabelId = labelId, IsDefault = isDefault, Inherit = isInherit };
                        ids.Add(InsertEntity(rule));
                        all.Add(rule);
                    }
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// True when any rule's Suspend changed.
        /// </summary>
        public bool BatchSuspend(long[] ids, bool isSuspend)
        {
            return Change(ids, r =>
            {
                bool changed = r.Suspend != isSuspend;
                r.Suspend = isSuspend;
                return changed;
            });
        }

        /// <summary>
        /// Gives each rule of info.RuleIds copies of the details in place of its own, and
        /// info.KeyName; true when any rule was found.
        /// </summary>
        public bool BatchAccredit(AccreditInfo info, ResRuleDetails[] details)
        {
            return Change(info.RuleIds, r =>
            {
                r.ResRuleDetails = (details ?? new ResRuleDetails[0]).ToList();
                r.KeyName = info.KeyName;
                return true;
            });
        }

        /// <summary>
        /// Stores the value range and the flags on each rule; true when any rule was found.
        /// </summary>
        public bool BatchValueAccredit(long[] ids, string ruleData, string ruleXml, bool isDefault, bool isAll, bool isInherit, long labelId)
        {
            return Change(ids, r =>
            {
                r.RuleData = ruleData;
                r.RuleXml = ruleXml;
                r.IsDefault = isDefault;
                r.IsAll = isAll;
                r.Inherit = isInherit;
                r.LabelId = labelId;
                return true;
            });
        }

        bool Change(long[] ids, Func<ResourceRule, bool> change)
        {
            bool any = false;
            foreach (ResourceRule rule in ids.Select(id => GetEntity(id)).Where(r => r != null).ToList())
            {
                if (change(rule))
                {
                    UpdateEntity(rule);
                    any = true;
                }
            }
            return any;
        }
    }
}
