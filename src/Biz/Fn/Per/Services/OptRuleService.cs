using System;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.FnRes.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Fn.Per.Services
{
    public class OptRuleService : EntityService<OptRule>, IOptRuleService
    {
        public RegRuleRetVal RegRules(RegParam param)
        {
            throw new NotImplementedException();
        }

        public long[] RegAndAccredit(RegParam param)
        {
            throw new NotImplementedException();
        }

        public DataResource[] GetResourceByRuleIDS(long[] ids)
        {
            throw new NotImplementedException();
        }

        public IPagedList GetPageListByPoco(Criteria criteria, FuncPerCondition condition, int pageSize, int pageIndex, bool needCount)
        {
            throw new NotImplementedException();
        }

        public int BatchDelRule(long[] ids)
        {
            throw new NotImplementedException();
        }

        public int BatchSuspendRule(long[] ids, bool isSuspend)
        {
            throw new NotImplementedException();
        }

        public long[] AuditPermit(long[] ids)
        {
            throw new NotImplementedException();
        }

        public bool SingleAccredit(AccreditInfo info, OptRuleDetail[] details)
        {
            throw new NotImplementedException();
        }

        public bool BatchAccredit(AccreditInfo info, OptRuleDetail[] details)
        {
            throw new NotImplementedException();
        }

        public bool BatchValueAccredit(long[] ids, string ruleData, string ruleXml, bool isAll, bool isDefRes, bool isSetResRange, bool isInherit, int valType)
        {
            throw new NotImplementedException();
        }
    }
}
