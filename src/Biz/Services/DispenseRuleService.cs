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
            string user = SessionContext.Current.UserID;
            if (user == "0")
            {
                return new DispenseRange { DisOptAll = true, DisObjectAll = true };
            }
            List<DispenseRule> rules = GetList().Where(r => r.UserId.ToString() == user).ToList();
            List<string> codes = rules.SelectMany(r => r.ModuleCodes).ToList();
            List<long> units = rules.SelectMany(r => r.OrgUnitIds).ToList();
            return new DispenseRange
            {
                DisOptAll = rules.Any(r => r.DisOptAll),
                DisObjectAll = rules.Any(r => r.DisObjectAll),
                OptRangeList = ServiceFactory.GetService<IModuleTreeService>().GetList().Where(m => codes.Contains(m.FullCode)).ToList(),
                ObjRangeList = ServiceFactory.GetService<IDeptService>().GetList().Where(o => units.Contains(o.ID)).ToList()
            };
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
