using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.FnRes.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Fn.Per.Services
{
    public interface IOptRuleService : IEntityService<OptRule>
    {
        /// <summary>
        /// Makes a rule for each org object and each function or group, but none twice.
        /// </summary>
        RegRuleRetVal RegRules(RegParam param);

        /// <summary>
        /// As RegRules, giving each new rule a copy of the details; returns the new ids.
        /// </summary>
        long[] RegAndAccredit(RegParam param);

        /// <summary>
        /// The distinct resources of the rules' functions or groups.
        /// </summary>
        DataResource[] GetResourceByRuleIDS(long[] ids);

        /// <summary>
        /// Pages the rules as OptRuleQuery rows.
        /// </summary>
        IPagedList GetPageListByPoco(Criteria criteria, FuncPerCondition condition, int pageSize, int pageIndex, bool needCount);

        int BatchDelRule(long[] ids);
        int BatchSuspendRule(long[] ids, bool isSuspend);

        /// <summary>
        /// Marks rules audited; returns the ids audited.
        /// </summary>
        long[] AuditPermit(long[] ids);

        bool SingleAccredit(AccreditInfo info, OptRuleDetail[] details);
        bool BatchAccredit(AccreditInfo info, OptRuleDetail[] details);
        bool BatchValueAccredit(long[] ids, string ruleData, string ruleXml, bool isAll, bool isDefRes, bool isSetResRange, bool isInherit, int valType);
    }
}
