using System;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Tpl.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Tpl.Services
{
    public class TemplateService : EntityService<Template>, ITemplateService
    {
        public void BatchUpdateEntity(Template[] templates)
        {
            throw new NotImplementedException();
        }

        public void BatchDeleteEntity(long[] ids)
        {
            throw new NotImplementedException();
        }

        public bool BatchAccredit(AccreditInfo info, TemplateDetails[] details)
        {
            throw new NotImplementedException();
        }

        public IPagedList GetPagedListByPoco(FuncPerCondition condition, int pageIndex, int pageSize, bool needCount)
        {
            throw new NotImplementedException();
        }

        public long UnForceInsertEntity(Template template)
        {
            throw new NotImplementedException();
        }

        public long ForceInsertEntity(Template template)
        {
            throw new NotImplementedException();
        }

        public Template GetEmptyEntityByResourceId(long resourceId)
        {
            throw new NotImplementedException();
        }
    }
}
