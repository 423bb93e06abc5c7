using System;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Res.Entities;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Services
{
    public class DispenseRuleService : EntityService<DispenseRule>, IDispenseRuleService
    {
        public DispenseRange GetCurrentDispense()
        {
            throw new NotImplementedException();
        }

        public IPagedList GetPageListByPoco(FuncPerCondition condition, int pageSize, int pageIndex, bool needCount)
        {
            throw new NotImplementedException();
        }

        public void RegDispense(DispenseRule[] rules)
        {
            throw new NotImplementedException();
        }

        bool IDispenseRuleService.BatchDelete(long[] ids)
        {
            throw new NotImplementedException();
        }

        public void SetDispenseRange(SetDispenseCmdData data)
        {
            throw new NotImplementedException();
        }

        public OrgUnit[] GetCurrentDispenseOrgUnits(OrgUnit[] objs)
        {
            throw new NotImplementedException();
        }
    }
}
