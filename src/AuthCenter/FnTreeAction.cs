/*
 * Serves function-tree nodes to the UI. Child nodes come from a tree service. A lookup by full
 * code first tries to match a module and, when none matches, falls back to a function lookup
 * through AuthFunctionAction. Services are resolved on each call.
 */
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Biz.Fn.Tpl.Entities;
using VALRELIO.Auth.Biz.Fn.Tpl.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using System.Collections.Generic;
using VALRELIO.Auth.Action.RegCenter;
namespace VALRELIO.Auth.Action.AuthCenter
{
    public  class FnTreeAction
    {
        public FuncQueryItem[] GetNodes(FuncQueryItem node, int ContainType)
        {
            // ContainType is passed through unchanged; its meaning is decided by the tree service.
            IFnTreeServiceService svc = ServiceFactory.GetService<IFnTreeServiceService>();

            return svc.GetNodes(node, ContainType);
        }

        public FuncQueryItem[] QueryByFullCode(string FullCode,int ContainType)
        {
            IModuleTreeService tSvc = ServiceFactory.GetService<IModuleTreeService>();
            // An exact FullCode match on a module yields a single checkable, non-leaf module node.
            var mdls=tSvc.GetEntityList(new Criteria().SetFilter(Filter.Equal("FullCode", FullCode)));
            var rst = new List<FuncQueryItem>();
            if(mdls.Count>0)
            {
                // If several modules share the full code, only the first one returned is used.
                ModuleTree md = mdls[0];
                 var item =  new  FuncQueryItem
                       {
                           id = md.ID,
                           FullCode = md.FullCode,
                           type = (int)OptType.Module,
                           name = md.Name,
                           leaf = false,
                           checkable = true,
                           subtype =1,
                           IsChecked = false
                       };
                    rst.Add(item);
                
            }else
            {
                // No module matched, so the code is treated as a function full code and resolved
                // through a new AuthFunctionAction. Its result, possibly empty, becomes the
                // answer.
                AuthFunctionAction action = new AuthFunctionAction();
                var items=action.QueryByFullCodes(new string[]{FullCode});
                rst.AddRange(items);
            }
            return rst.ToArray();
        }
    }
}
