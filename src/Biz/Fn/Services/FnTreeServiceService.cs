/*
 * Loads the function tree one level at a time: each GetNodes call returns only the direct children
 * of the node it is given. Module levels come from FullCode prefixes through ChildModules.
 * Functions are fetched once per call and then filtered by module code or by group id.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;

namespace VALRELIO.Auth.Biz.Fn.Services
{
    /// <summary>
    /// The function tree: modules, then the function groups and functions that containType's
    /// OptType flags ask for (0: modules only). With groups shown, a grouped function is under
    /// its group.
    /// </summary>
    public class FnTreeServiceService : IFnTreeServiceService
    {
        public FuncQueryItem[] GetNodes(FuncQueryItem node, int containType)
        {
            // E.g. containType 3 shows groups and functions, while 1 shows functions only, grouped
            // ones included, directly under their module.
            bool groups = (containType & (int)OptType.FnGroup) != 0, funcs = (containType & (int)OptType.Funcs) != 0;
            var rst = new List<FuncQueryItem>();
            var fns = ServiceFactory.GetService<IFunctionsService>().GetList();
            // A null node yields the root modules only, since groups and functions need a module
            // code.
            if (node == null || node.type == (int)OptType.Module)
            {
                string code = node == null ? null : node.FullCode;
                rst.AddRange(ChildModules(code).Select(m => Item(m.ID, m.FullCode, m.Name, OptType.Module, false)));
                if (node != null && groups)
                {
                    rst.AddRange(ServiceFactory.GetService<IFnGroupService>().GetList().Where(g => g.Code == code)
                        .Select(g => Item(g.Id, g.Code, g.Name, OptType.FnGroup, !funcs)));
                }
                if (node != null && funcs)
                {
                    rst.AddRange(fns.Where(f => f.ModuleCode == code && (!groups || f.FnGroup == null))
                        .Select(f => Item(f.FunctionId, f.FullCode, f.DisplayName, OptType.Funcs, true)));
                }
            }
            else if (node.type == (int)OptType.FnGroup && funcs)
            {
                rst.AddRange(fns.Where(f => f.FnGroup != null && f.FnGroup.Id == node.id)
                    .Select(f => Item(f.FunctionId, f.FullCode, f.DisplayName, OptType.Funcs, true)));
            }
            return rst.ToArray();
        }

        /// <summary>
        /// The modules right under the module of FullCode code; with code null, the root modules.
        /// </summary>
        internal static IEnumerable<ModuleTree> ChildModules(string code)
        {
            return ServiceFactory.GetService<IModuleTreeService>().GetList().Where(m =>
            {
                // E.g. "A.B.C" has parent code "A.B", while "A", with no dot, has null and is a
                // root module.
                int i = m.FullCode.LastIndexOf('.');
                return (i < 0 ? null : m.FullCode.Substring(0, i)) == code;
            });
        }

        static FuncQueryItem Item(long id, string code, string name, OptType type, bool leaf)
        {
            return new FuncQueryItem { id = id, FullCode = code, name = name, type = (int)type, subtype = 1, leaf = leaf, checkable = true };
        }
    }
}
