using System.Collections.Generic;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Action.RegCenter
{
    /// <summary>
    /// 功能组管理
    /// </summary>
    public class FnGroupAction
    {
        /// <summary>
        /// The service is static and resolved once per process, then shared by all instances.
        /// </summary>
        private static readonly IFnGroupService svc = ServiceFactory.GetService<IFnGroupService>();

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="grp"></param>
        /// <returns></returns>
        public long InsertEntity( FnGroup grp)
        {
            return svc.InsertEntity(grp);
        }

        /// <summary>
        /// 保存更改
        /// </summary>
        /// <param name="grp"></param>
        public void SaveChanges(FnGroup grp)
        {
            svc.SaveChanges(grp);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="grp"></param>
        public void UpdateEntity(FnGroup grp)
        {
            svc.UpdateEntity(grp);
        }

        /// <summary>
        /// 删除某个文件夹
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteEntity(long id)
        {
            return svc.DeleteEntity(id);
        }

        /// <summary>
        /// 获取某个组列表
        /// </summary>
        /// <param name="FullCode"></param>
        /// <returns></returns>
        public IList<FnGroup> GetEntityList(string FullCode)
        {
            // This is an exact match on the Code field, so a group is returned only when its Code
            // equals the given FullCode in full. Prefixes do not match.
            return svc.GetEntityList(new Criteria().SetFilter(Filter.Equal("Code", FullCode)));
        }

        /// <summary>
        /// 获取指定的对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public FnGroup GetEntity(long id)
        {
            return svc.GetDetail(id);
        }
    }
}
