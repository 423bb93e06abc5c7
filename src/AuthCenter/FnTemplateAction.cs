/*
 * Forwards function-template create, read, update and delete calls to a shared template service,
 * and builds the filter for paged template queries from a permission condition.
 */
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Tpl.Entities;
using VALRELIO.Auth.Biz.Fn.Tpl.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
namespace VALRELIO.Auth.Action.AuthCenter
{
    public  class FnTemplateAction : ActionBase
    {
        /// <summary>
        /// Static, so one service instance is shared by every instance of this action.
        /// </summary>
        private static readonly IFnTemplateService svc =ServiceFactory.GetService<IFnTemplateService>();

        public FnTemplate GetDetail(long id)
        {
            return svc.GetDetail(id);
        }


        public long InsertEntity(FnTemplate tmp)
        {
            return svc.InsertEntity(tmp);
        }

        public FnTemplate GetEntity(long id)
        {
            return svc.GetEntity(id);
        }

        public void UpdateEntity(FnTemplate tmp)
        {
            svc.UpdateEntity(tmp);
        }

        public void BatchDeleteEntity(long[] ids)
        {
            svc.BatchDeleteEntity(ids);
        }

        public IPagedList<FnTemplate> GetPagedEntityList(FuncPerCondition cdn, int pageIndex, int pageSize, bool needCount)
        {
            Criteria criteria = new Criteria();
            // An Id-not-null filter serves as the base, so the optional clauses below can be
            // joined with &= without first checking whether a filter exists.
            Filter filter = Filter.IsNotNull("Id", null);
            // cdn is dereferenced directly and must not be null.
            if(!string.IsNullOrEmpty(cdn.FuncModuleFullCode))
            {
                if(cdn.ContainChild)
                {
                    // With ContainChild set, a case-insensitive prefix match on FullCode includes
                    // the module and every template whose full code starts with it.
                    filter &= Filter.Like("FullCode", cdn.FuncModuleFullCode, null,MatchMode.PreIgnoreCase);
                }
                else
                {
                    // Without ContainChild, only templates whose ModuleCode equals the given code
                    // match.
                    filter &= Filter.Equal("ModuleCode",cdn.FuncModuleFullCode);
                }
            }

            if(!string.IsNullOrEmpty(cdn.Filter))
            {
                filter &= Filter.Like("Name",cdn.Filter,null,MatchMode.Anywhere);
            }
            criteria.SetFilter(filter);
            return svc.GetPagedEntityList(criteria, pageSize, pageIndex, needCount);
        }
    }
}
