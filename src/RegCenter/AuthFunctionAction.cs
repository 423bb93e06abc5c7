/*
 * Serves the registration center's function screens: registering, editing, grouping and deleting
 * functions through IFunctionsService, and searching functions or modules for a picker. Searches
 * are limited by the current user's dispense range. Query adds code-prefix filters to the database
 * query, while QueryByFullCodes filters the service's results in memory and skips the check for
 * user ID "0". GetReleVantFunctions merges results fetched by ID and by code and removes
 * duplicates by id with FnCompare. FuncQueryList carries one page of picker items with its index
 * and page count.
 */
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.WebUI.Controllers;
using System.Collections.Generic;
using System.Linq;
using System;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Services.Common.Services;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Auth.Action.RegCenter
{


    /// <summary>
    /// 注册中心 应用功能模型
    /// </summary>
    public class FuncQueryList
    {
        /// <summary>
        /// 页索引
        /// </summary>
        public long pageIndex { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int pageCount { get; set; }
        /// <summary>
        /// 数据源
        /// </summary>
        public List<FuncQueryItem> data { get; set; }
    }

    /// <summary>
    /// 应用功能接口
    /// </summary>
    public class AuthFunctionAction : ActionBase
    {
        /// <summary>
        /// Per-instance function service, used by every method except the module search, which
        /// fetches its own module service.
        /// </summary>
        private readonly IFunctionsService _svc = ServiceFactory.GetService<IFunctionsService>();

        #region 属性
        
        #endregion

        #region 方法

        /// <summary>
        /// 注册应用功能
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public long RegFunc(Functions entity)
        {
            return _svc.InsertEntity(entity);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ids"></param>
        public void BatchRemoveGroup(long[] ids)
        {
            _svc.BatchRemoveGroup(ids);
        }



        /// <summary>
        /// 通过资源ID决定是否同时删除应用功能
        /// </summary>
        /// <param name="ids">应用ID数组</param>
        /// <returns></returns>
        public bool IsFromSameResource(long[] ids)
        {
            // IDs with no matching function are ignored. The result is true only when the found
            // functions share exactly one resource, so an empty or unmatched ids array gives
            // false; each found function must have a Resource.
            var entities = _svc.GetEntityList(new Criteria().SetFilter(Filter.In("FunctionId", ids)));
            return entities.Select(item => item.Resource.ResourceId).Distinct().Count() == 1;

        }
        /// <summary>
        /// 通过功能ID获取相关功能功能
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Functions GetDetail(long id)
        {
            return _svc.GetDetail(id);
        }

        /// <summary>
        /// 获取相关联的功能列表
        /// </summary>
        /// <param name="ids">直接指定的功能ID列表</param>
        /// <param name="FullCodes">指定功能的范围列表</param>
        /// <returns></returns>
        public List<FuncQueryItem> GetReleVantFunctions(long[] ids, string[] FullCodes)
        {
            List<FuncQueryItem> temp = new List<FuncQueryItem>();
            // Neither array may be null. Direct IDs are fetched first, so on a duplicate id the
            // Distinct below keeps the item from this call.
            if (ids.Length > 0)
            {
                temp.AddRange(_svc.GetReleVantFunctions(ids));
            }

            // The code lookup also runs when both arrays are empty, so an empty request is
            // answered by QueryByFullCodes with an empty array.
            if (FullCodes.Length > 0 || (ids.Length<=0 && FullCodes.Length<=0))
            {
                temp.AddRange(QueryByFullCodes(FullCodes));
            }

            return temp.Distinct(new FnCompare()).ToList();
        }


        /// <summary>
        /// 修改应用功能
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int ModifyFunction(Functions entity)
        {
            // Returns 1 whenever UpdateEntity returns without throwing; the count is not read from
            // the service.
            _svc.UpdateEntity(entity);
            return 1;
        }

        /// <summary>
        /// 通过ResourceID更新应用功能
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="GroupID"></param>
        public void BatchUpdateGroupName(long[] ids, long GroupID)
        {
            _svc.BatchUpdateGroupName(ids, GroupID);
        }

        /// <summary>
        /// 批量移除应用功能
        /// </summary>
        /// <param name="FunctionIDs"></param>
        /// <returns></returns>
        public int BatchRemoveFunction(long[] FunctionIDs)
        {
            return _svc.BatchDelete(FunctionIDs);
        }

        /// <summary>
        /// 加载注册功能分页
        /// </summary>
        /// <param name="FullCode">FullCode 用于权限预处理</param>
        /// <param name="condition">条件</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="isNeedCount">是否统计总数</param>
        /// <param name="id">处理ID节点</param>
        /// <param name="type">类型</param>
        /// <returns></returns>
        public IWebUIPager GetPageList(string FullCode, string condition, int pageSize, int pageIndex, bool isNeedCount, string id, int type)
        {
            IPagedList list = _svc.GetPageList(FullCode, condition, pageSize, pageIndex, isNeedCount, id, type);
            return GetPager(list);
        }




        public FuncQueryList Query(string condition, int pageSize, int PageIndex, OptType ot)
        {
            var svc = VALRELIO.Runtime.Biz.Service.ServiceFactory.GetService<IDispenseRuleService>();
            // The current dispense range is read before the branch; when DisOptAll is set, no
            // range filters are added.
            DispenseRange dispRange = svc.GetCurrentDispense();

            // ot is tested as flags. Any value with the Funcs bit takes this branch, even if it
            // also has Module; the module branch runs only for exactly Module, and anything else
            // returns null.
            if ((ot & OptType.Funcs) > 0)
            {
                Filter condiFilter = Filter.Like("FullCode", condition);
                condiFilter |= Filter.Like("DisplayName", condition);

                if (!dispRange.DisOptAll)
                {
                    List<Filter> list = new List<Filter>();
                    foreach (ModuleTree mt in dispRange.OptRangeList)
                    {
                        // Functions are admitted only under a range module: for range "A.B", the
                        // prefix "A.B." matches "A.B.Save" but not "A.BC.Save". These prefix tests
                        // are ORed together and then ANDed with the search filter.
                        list.Add(Filter.Like("FullCode", string.Format("{0}.", mt.FullCode), MatchMode.Begin));
                    }

                    condiFilter &= Filter.Group(GroupFilterType.Or, list.ToArray());
                }

                // Each function becomes an unchecked leaf picker item of subtype 1 whose type is
                // the Funcs value; the page index and count come from the paged result.
                IPagedList<Functions> temp = _svc.GetPagedEntityList(new Criteria().SetFilter(condiFilter), pageSize, PageIndex, true);
                return new FuncQueryList()
                {
                    pageCount = temp.PageCount,
                    pageIndex = temp.PageIndex,
                    data = temp.Entities.Select((item) => new FuncQueryItem()
                    {
                        id = item.FunctionId,
                        FullCode = item.FullCode,
                        name = item.DisplayName,
                        subtype = 1,
                        leaf = true,
                        IsChecked = false,
                        type = (int)OptType.Funcs
                    }).ToList()
                };
            }
            else
            {
                if (ot == OptType.Module)
                {
                    // Module search matches the start of the full name, code or name, while the
                    // function search above calls Like without a match mode.
                    Filter condiFilter = Filter.Like("FullName", condition, MatchMode.Begin);
                    condiFilter |= Filter.Like("FullCode", condition, MatchMode.Begin);
                    condiFilter |= Filter.Like("Name", condition, MatchMode.Begin);

                    if (!dispRange.DisOptAll)
                    {
                        List<Filter> list = new List<Filter>();
                        foreach (ModuleTree mt in dispRange.OptRangeList)
                        {
                            // Range "A.B" admits the module "A.B" itself and those under "A.B.", not "A.BC".
                            list.Add(Filter.Equal("FullCode", mt.FullCode));
                            list.Add(Filter.Like("FullCode", string.Format("{0}.", mt.FullCode), MatchMode.Begin));
                        }

                        condiFilter &= Filter.Group(GroupFilterType.Or, list.ToArray());
                    }

                    // Modules come from their own service and become the same kind of leaf items,
                    // carrying the module ID, its name and type Module.
                    IPagedList<ModuleTree> temp = ServiceFactory.GetService<IModuleTreeService>().GetPagedEntityList(new Criteria().SetFilter(condiFilter), pageSize, PageIndex, true);
                    return new FuncQueryList()
                    {
                        pageCount = temp.PageCount,
                        pageIndex = temp.PageIndex,
                        data = temp.Entities.Select((item) => new FuncQueryItem()
                        {
                            id = item.ID,
                            FullCode = item.FullCode,
                            name = item.Name,
                            subtype = 1,
                            leaf = true,
                            IsChecked = false,
                            type = (int)OptType.Module
                        }).ToList()
                    };
                }
            }
            return null;
        }


        /// <summary>
        /// 通过指定的编码获取功能
        /// </summary>
        /// <param name="FullCodes"></param>
        /// <returns></returns>
        public FuncQueryItem[] QueryByFullCodes(string[] FullCodes)
        {
            #region 入口过滤器
            FuncQueryItem[] items = _svc.QueryByFullCodes(FullCodes);
            List< FuncQueryItem> list = new List<FuncQueryItem>();

            // User ID "0" is compared as a string and gets every item unfiltered, as does a range
            // with DisOptAll set.
            if (SessionContext.Current.UserID != "0")
            {
                IDispenseRuleService dispSvc = VALRELIO.Runtime.Biz.Service.ServiceFactory.GetService<IDispenseRuleService>();
                DispenseRange cDp = dispSvc.GetCurrentDispense();

                if (!cDp.DisOptAll)
                {
                    // Worked case for range "A.B": item "A" passes as an ancestor and "A.B.C" as a
                    // descendant, while "A.BC" fails because "A.BC." does not start with "A.B.".
                    foreach (FuncQueryItem fqit in items)
                    {
                        if (cDp.OptRangeList.Any(item =>
                            {
                                // An item is kept when its code and an allowed module code are the same or
                                // one lies under the other, so both ancestors and descendants of the range pass.
                                return (item.FullCode + ".").StartsWith(fqit.FullCode + ".") || (fqit.FullCode + ".").StartsWith(item.FullCode + ".");
                            }))
                        {
                            list.Add(fqit);
                        }

                    }
 
                }
                else
                {
                    list.AddRange(items);
                }
            }
            else
            {
                list.AddRange(items);
            }

            return list.ToArray();
            #endregion

        }

        #endregion

        /// <summary>
        /// Compares picker items by id only, for the Distinct in GetReleVantFunctions.
        /// </summary>
        private class FnCompare : IEqualityComparer<FuncQueryItem>
        {

            #region IEqualityComparer<FuncQueryItem> 成员

            public bool Equals(FuncQueryItem x, FuncQueryItem y)
            {

                // A null never equals anything, itself included, so Distinct keeps every null
                // item.
                if (x == null || y == null)
                    return false;

                return x.id == y.id;

            }

            public int GetHashCode(FuncQueryItem obj)
            {
                if (obj == null) return 0;
                // Hashes the id alone, matching Equals; all nulls hash to 0.
                return obj.id.GetHashCode();
            }

            #endregion

        }
    }
}
