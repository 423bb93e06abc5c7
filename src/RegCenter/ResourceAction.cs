/*
 * Exposes data-resource registration, lookup, paging and deletion to the web UI, passing each call
 * to the IDataResourceService instance held in a field. An id of 0 is read as a request for the
 * default resource, which is the first entity whose AdapterType equals "#BoolAdapter". Query
 * methods build Filter objects into a Criteria before paging through the service. Adapter
 * configuration is read from AdapterConfig and can be trimmed of '#'-prefixed entries and
 * "OrgAdapter".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Auth.Biz.Res.Entities;

using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Services.Lang;
using VALRELIO.Auth.Adapters.Internal;
using VALRELIO.Runtime.WebUI.Controllers;

namespace VALRELIO.Auth.Action.RegCenter
{
    public class ResourceAction : PageUIController
    {
        #region 变量区
        /// <summary>
        /// Resolved once when the controller is constructed and shared by every method below.
        /// </summary>
        private readonly IDataResourceService svc = ServiceFactory.GetService<IDataResourceService>();
        #endregion

        #region 方法区
        public long RegResource(DataResource entity)
        {
            return this.svc.InsertEntity(entity);
        }

        public DataResource GetDefaultResource()
        {
            Criteria criteria = new Criteria();
            criteria.SetFilter(Filter.Equal("AdapterType", "#BoolAdapter", null));

            // First throws if no resource has this adapter type, so GetDetail and GetEntity with
            // id 0 fail the same way.
            return svc.GetEntityList(criteria).First();
        }
        public IWebUIPager GetPageList(string condition, int pageSize, int pageIndex, bool isNeedCount, bool isContainBuildIn, string FullCode)
        {
            IPagedList list = this.svc.GetPageList(condition, pageSize, pageIndex, isNeedCount, isContainBuildIn, FullCode);
            return GetPager(list);
        }

        /// <summary>
        /// 通过IDS分页获取DataResource
        /// </summary>
        public IPagedList<DataResource> GetPageListFilterByID(string condition,int pageSize,int pageIndex,bool isNeedCount, bool isContainBuildIn, string FullCode,long[] ids)
        {
            // Each criterion that is present adds one filter, and they are combined with And, so
            // condition, FullCode and ids must all match. With none present, no filter is set and
            // every resource is paged.
            List<Filter> f = new List<Filter>();
            // A non-empty condition matches AdapterName or Name.
            if (!string.IsNullOrEmpty(condition))
            {
                f.Add(Filter.Like("AdapterName", condition) | Filter.Like("Name", condition));
            }
            if (!string.IsNullOrEmpty(FullCode))
            {
                f.Add(Filter.Like("FullCode", FullCode));
            }
            if (ids != null && ids.Length > 0)
            {
                f.Add(Filter.In("ResourceId", ids));
            }
            GroupFilter master = Filter.Group(GroupFilterType.And, f.ToArray());
            Criteria c = new Criteria();
            // The group is built even when empty but is applied only if it holds at least one
            // filter.
            if (f.Count > 0)
            {
                c.SetFilter(master);
            }
            return this.svc.GetPagedEntityList(c, pageSize, pageIndex, isNeedCount);
        }

        public DataResource GetDetail(long id)
        {
            // Zero is not looked up as a key; it returns the default resource instead.
            if (id == 0)
            {
                return GetDefaultResource();
            }
            return this.svc.GetDetail(id);
        }

        public DataResource GetEntity(long id)
        {
            if (id == 0)
            {
                return GetDefaultResource();
            }
            return this.svc.GetEntity((KeyCriteria<long>)id);
        }
        public int ModifyResource(DataResource entity)
        {
            this.svc.SaveChanges(entity);
            // Returns 1 regardless of what SaveChanges did.
            return 1;
        }

        public int BatchRemoveResource(long[] ResourceIDs)
        {
            return this.svc.BatchDelete(ResourceIDs);
        }

        public ResQueryList Query(string condition,int pageSize,int PageIndex)
        {
            // Both filters use MatchMode.Both and are Or-ed, so a resource matches when condition
            // occurs in either its FullCode or its Name. The page count is always requested.
            Filter f = Filter.Like("FullCode", condition, null,MatchMode.Both);
            f |= Filter.Like("Name", condition, null, MatchMode.Both);
            IPagedList<DataResource> list = this.svc.GetPagedEntityList(new Criteria().SetFilter(f), pageSize, PageIndex, true);
            // Each hit becomes an unchecked leaf item with subtype 1, keyed by ResourceId.
            return new ResQueryList
            {
                pageCount = list.PageCount,
                pageIndex = list.PageIndex,
                data = list.Entities.Select(item=>new ResQueryItem{
                    FullCode = item.FullCode,
                    id = item.ResourceId,
                    IsChecked = false,
                    leaf = true,
                    name = item.Name,
                    subtype = 1
                }).ToList()
            };
        }

        public ResQueryItem[] QueryByFullCodes(string[] FullCodes)
        {
            return this.svc.QueryByFullCodes(FullCodes);
        }



        public AdapterCfgInfo[] GetAdapterConfigInfo()
        {
            return GetAllAdapterConfigInfo(false);
        }

        public AdapterCfgInfo[] GetAllAdapterConfigInfo(bool all)
        {
            AdapterCfgInfo[] infos = AdapterConfig.AdapterConfigInfos.ToArray();
            if (!all)
            {
                List<AdapterCfgInfo> infolist = new List<AdapterCfgInfo>();
                infolist.AddRange(infos);
                // Unless all is true, adapters whose id starts with '#' or equals "OrgAdapter" are
                // dropped; for example, ids "#BoolAdapter", "OrgAdapter" and "X" leave only "X".
                infos = infolist.FindAll(info => (!info.AdapterID.StartsWith("#")) && info.AdapterID != "OrgAdapter").ToArray();
            }
            return infos;
        }

        public List<object> GetDataSourceList()
        {
            // A fixed list of three anonymous objects, each carrying only a name.
            return new List<object>
            {
              new{name ="valrelio_org"},
              new{name ="valrelio_sequence"},
              new{name ="default"}
            };
        }
        #endregion
    }
}
