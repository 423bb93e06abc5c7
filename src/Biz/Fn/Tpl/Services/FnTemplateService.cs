/*
 * An entity service for function templates; BatchDeleteEntity only passes the ids on to the base
 * BatchDelete.
 */
using VALRELIO.Auth.Biz.Fn.Tpl.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Fn.Tpl.Services
{
    public class FnTemplateService : EntityService<FnTemplate>, IFnTemplateService
    {
        public void BatchDeleteEntity(long[] ids)
        {
            BatchDelete(ids);
        }
    }
}
