/*
 * Holds one page of resource query items for the front end, with its page index and page count, in
 * the same shape that FuncQueryList uses for functions.
 */
using System.Collections.Generic;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Action.RegCenter
{
    public class ResQueryList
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
        public List<ResQueryItem> data { get; set; }
    }

}
