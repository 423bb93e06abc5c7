/*
 * Manages functions: moving them between groups, paging them by module or group tree node, finding
 * them by code prefix, and registering them together with their groups and resources. The group
 * and resource services are held in fields and are used by group removal, moves and registration.
 * MoveToGroup is the shared path for removing groups and for moves, and Items turns function lists
 * into leaf tree items for both query methods. Registration runs inside EntityStore.Atomic and,
 * for each function, looks up or adds its group, then its resource, then the function itself.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;

namespace VALRELIO.Auth.Biz.Fn.Services
{
    public class FunctionsService : EntityService<Functions>, IFunctionsService
    {
        /// <summary>
        /// Both services are resolved from ServiceFactory by the field initializers, so each
        /// FunctionsService instance gets them once, when it is constructed.
        /// </summary>
        readonly IFnGroupService groups = ServiceFactory.GetService<IFnGroupService>();
        readonly IDataResourceService resources = ServiceFactory.GetService<IDataResourceService>();

        public void BatchRemoveGroup(long[] ids)
        {
            // Functions are ungrouped before their groups are deleted, so no function still points
            // to a deleted group.
            MoveToGroup(GetEntityList(new Criteria().SetFilter(Filter.In("FnGroup", ids))), null);
            groups.BatchDelete(ids);
        }

        public FuncQueryItem[] GetReleVantFunctions(long[] ids)
        {
            // The filter is on FunctionId, so ids are function ids, unlike the group ids taken by
            // BatchRemoveGroup.
            return Items(GetEntityList(new Criteria().SetFilter(Filter.In("FunctionId", ids))));
        }

        /// <summary>
        /// Moves functions into a group; a group that does not exist leaves them without one.
        /// </summary>
        public void BatchUpdateGroupName(long[] ids, long groupId)
        {
            MoveToGroup(GetEntityList(new Criteria().SetFilter(Filter.In("FunctionId", ids))), groups.GetEntity(groupId));
        }

        /// <summary>
        /// Sets each function's group, where null means no group, and saves each function
        /// separately.
        /// </summary>
        void MoveToGroup(IEnumerable<Functions> functions, FnGroup group)
        {
            foreach (Functions f in functions)
            {
                f.FnGroup = group;
                UpdateEntity(f);
            }
        }

        /// <summary>
        /// Type Module: id is a module's ID, and its functions are those under its FullCode; type
        /// FnGroup: id is a group's Id; else, or without an id, all functions. A module that does
        /// not exist has none.
        /// </summary>
        public IPagedList GetPageList(string FullCode, string condition, int pageSize, int pageIndex, bool isNeedCount, string id, int type)
        {
            // An empty And group is the starting filter, and the text condition is and-ed onto it.
            // When id is absent or type is neither Module nor FnGroup, this stays the node filter.
            Filter f = Filter.Group(GroupFilterType.And);
            long key;
            // A null or non-numeric id fails to parse, and type is then ignored. For example, id
            // "abc" with type Module pages across all functions.
            bool hasId = long.TryParse(id, out key);
            if (hasId && type == (int)OptType.Module)
            {
                ModuleTree module = ServiceFactory.GetService<IModuleTreeService>().GetEntity(key);
                // An empty Or group matches nothing. For a module with FullCode "sys.auth", the
                // prefix "sys.auth." matches "sys.auth.user" but not "sys.authx" or "sys.auth"
                // itself.
                f = module == null ? Filter.Group(GroupFilterType.Or) : Filter.Like("FullCode", module.FullCode + ".", MatchMode.Begin);
            }
            else if (hasId && type == (int)OptType.FnGroup)
            {
                f = Filter.Equal("FnGroup", key);
            }
            if (!string.IsNullOrEmpty(condition))
            {
                // Even a missing module's empty Or stays in force, because the condition is and-ed
                // onto it.
                f &= Filter.Like("DisplayName", condition) | Filter.Like("FullCode", condition);
            }
            return GetPagedEntityList(new Criteria().SetFilter(f), pageSize, pageIndex, isNeedCount);
        }

        public FuncQueryItem[] QueryByFullCodes(string[] FullCodes)
        {
            // Appending "." to both sides makes the match follow whole segments. Code "a.b"
            // matches "a.b" and "a.b.c" but not "a.bc". All functions are loaded and filtered in
            // memory.
            return Items(GetList().Where(f => FullCodes.Any(code => (f.FullCode + ".").StartsWith(code + "."))));
        }

        /// <summary>
        /// A group is found by module code and name, a resource by FullCode (its name and
        /// descript then updated), a function by FullCode (then updated); what is not found is
        /// added.
        /// </summary>
        public void BatchRegFunction(Functions[] functions)
        {
            EntityStore.Atomic(() =>
            {
                foreach (Functions fn in functions)
                {
                    // Both fn.FnGroup and fn.Resource are dereferenced, so neither may be null. A
                    // group matches when its Code equals the function's ModuleCode and its Name
                    // matches.
                    FnGroup group = groups.GetList().FirstOrDefault(g => g.Code == fn.ModuleCode && g.Name == fn.FnGroup.Name);
                    if (group == null)
                    {
                        // When no group matches, the incoming group object itself is inserted and
                        // then used.
                        groups.InsertEntity(group = fn.FnGroup);
                    }
                    DataResource res = resources.GetList().FirstOrDefault(r => r.FullCode == fn.Resource.FullCode);
                    if (res == null)
                    {
                        resources.InsertEntity(res = fn.Resource);
                    }
                    else
                    {
                        // Only Name and Descript are copied onto an existing resource; its other
                        // fields keep their stored values.
                        res.Name = fn.Resource.Name;
                        res.Descript = fn.Resource.Descript;
                        resources.UpdateEntity(res);
                    }
                    Functions found = GetList().FirstOrDefault(f => f.FullCode == fn.FullCode);
                    if (found != null)
                    {
                        // The stored id is copied onto fn so SaveChanges works on the existing
                        // function. The stored IsBuildin overrides whatever the caller sent.
                        fn.FunctionId = found.FunctionId;
                        fn.IsBuildin = found.IsBuildin;
                    }
                    // The group and resource are swapped for the stored instances found or
                    // inserted above.
                    fn.FnGroup = group;
                    fn.Resource = res;
                    SaveChanges(fn);
                }
            });
        }

        /// <summary>
        /// Every item is a leaf of type Funcs with subtype 1.
        /// </summary>
        static FuncQueryItem[] Items(IEnumerable<Functions> functions)
        {
            return functions.Select(f => new FuncQueryItem
            {
                id = f.FunctionId,
                FullCode = f.FullCode,
                name = f.DisplayName,
                type = (int)OptType.Funcs,
                subtype = 1,
                leaf = true
            }).ToArray();
        }
    }
}
