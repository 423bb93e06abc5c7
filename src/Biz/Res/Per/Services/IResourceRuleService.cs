using System.Collections.Generic;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Per.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Per.Services
{
    public interface IResourceRuleService : IEntityService<ResourceRule>
    {
        IPagedList GetPageListByPoco(FuncPerCondition condition, int pageSize, int pageIndex, bool needCount);

        /// <summary>
        /// Makes a rule for each org object and each resource, of the arrays and of the lists
        /// when given; returns the new ids.
        /// </summary>
        long[] RegRules(OguParams[] ogus, IList<OguParams> moreOgus, ResParams[] resources, IList<ResParams> moreResources, bool isAll, long labelId, bool isDefault, bool isInherit);

        bool BatchSuspend(long[] ids, bool isSuspend);
        bool BatchAccredit(AccreditInfo info, ResRuleDetails[] details);
        bool BatchValueAccredit(long[] ids, string ruleData, string ruleXml, bool isDefault, bool isAll, bool isInherit, long labelId);
    }
}
