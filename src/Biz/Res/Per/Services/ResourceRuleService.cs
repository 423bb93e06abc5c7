using System;
using System.Collections.Generic;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Per.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Per.Services
{
    public class ResourceRuleService : EntityService<ResourceRule>, IResourceRuleService
    {
        public IPagedList GetPageListByPoco(FuncPerCondition condition, int pageSize, int pageIndex, bool needCount)
        {
            throw new NotImplementedException();
        }

        public long[] RegRules(OguParams[] ogus, IList<OguParams> moreOgus, ResParams[] resources, IList<ResParams> moreResources, bool isAll, long labelId, bool isDefault, bool isInherit)
        {
            throw new NotImplementedException();
        }

        public bool BatchSuspend(long[] ids, bool isSuspend)
        {
            throw new NotImplementedException();
        }

        public bool BatchAccredit(AccreditInfo info, ResRuleDetails[] details)
        {
            throw new NotImplementedException();
        }

        public bool BatchValueAccredit(long[] ids, string ruleData, string ruleXml, bool isDefault, bool isAll, bool isInherit, long labelId)
        {
            throw new NotImplementedException();
        }
    }
}
