/*
 * Exposes dispense-rule operations to the web UI by forwarding each call to a dispense-rule
 * service. The service is resolved when the action is constructed. Paged queries come back from
 * the service as an IPagedList, which the base controller's GetPager wraps for the UI. The
 * register and range-setting methods return true whenever the service call returns without
 * throwing.
 */
using VALRELIO.Auth.Biz;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Res.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Auth.Action.RegCenter;
using System;

namespace VALRELIO.Auth.Action.AuthCenter
{
    public class DispenseAction : ActionBase
    {
        /// <summary>
        /// Resolved for each new action instance when it is constructed, rather than through the
        /// inherited GetService cache.
        /// </summary>
        private readonly IDispenseRuleService svc = ServiceFactory.GetService<IDispenseRuleService>();

        /// <summary>
        /// 按权限条件查询分派的分页列表
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <param name="pageSize">当前页数量</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="needCount">是否需要总数</param>
        /// <returns>分页ui显示对象</returns>
        public IWebUIPager GetPageListByPoco(FuncPerCondition Condition, int pageSize, int pageIndex,
            bool needCount)
        {
            IPagedList pager = svc.GetPageListByPoco(Condition, pageSize, pageIndex, needCount);
            return GetPager(pager);
        }


        
        /// <summary>
        /// 注册资源分配权
        /// </summary>
        /// <param name="rules">规则数组</param>
        /// <returns>是否成功</returns>
        public bool RegDispense(DispenseRule[] rules)
        {
            svc.RegDispense(rules);
            // True is returned unconditionally, so a failure reaches the caller only as an
            // exception from the service.
            return true;
        }

        public bool BatchDelete(long[] ids)
        {
            // A null id array returns false before the service is called; an empty array is still
            // passed through to the service.
            if (ids == null) return false;
            return svc.BatchDelete(ids);
        }

        public DispenseRule GetEntity(long id)
        {
            return svc.GetEntity(id);
        }

        /// <summary>
        /// 将当前范围分配至其他用户
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="Merge">是否合并</param>
        /// <returns>是否成功</returns>
        public bool SetDispenseRange(SetDispenseCmdData data, bool Merge)
        {
            svc.SetDispenseRange(data, Merge);
            return true;
        }

        public Org.Entities.OrgUnit[] GetCurrentDispenseOrgUnits(Org.Entities.OrgUnit[] objs)
        {
            return svc.GetCurrentDispenseOrgUnits(objs);
        }
    }
}
