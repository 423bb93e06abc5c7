/*
 * Implements the operation-rule actions of the authorization center. These register rules that
 * link organization units to functions or function groups, attach instance details, audit, suspend
 * or delete rules, and build paged and detailed views of them. Most calls go to a static
 * operation-rule service. Each method that changes rules clears the FunctionAccessControl cache,
 * so later access checks reload. Accredit and detail calls read adapter metadata through
 * MetaDataAction to fill in type and key names, and read the rule's data resource to decide
 * whether it is shown as a value, a tree or pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Biz;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.FnRes.Entities;
using VALRELIO.Auth.Biz.Quary;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.ViewFormatter;

using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common;
using VALRELIO.Auth.Biz.Fn.Per.Services;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Core.Cache;

namespace VALRELIO.Auth.Action.AuthCenter
 {
   /// <summary>
   /// Detail view of one operation rule. It holds the base RuleDetailInfo flags that GetDetailInfo
   /// fills (tree, paging, script-function support, key field) plus the rule itself.
   /// </summary>
   [Serializable]
    public class FuncRuleDetailInfo : RuleDetailInfo
     {
       public OptRule Rule
        {
          get;
          set;
        }
     }
  

/// <summary>
/// Answer from IsFromSameResource telling the UI which editing modes apply to the selected rules.
/// The three Selectable flags and IsSameOpType can become true only when the selected rules resolve
/// to exactly one resource.
/// </summary>
public class MultSelectCfg
{
    /// <summary>
       /// 规则是否来自同一资源
     /// </summary>
    public bool IsSameRes
    { get; set; }
        /// <summary>
        /// 操作类型是否相同
        /// </summary>
    public bool IsSameOpType
    { get; set; }
        /// <summary>
        /// 是否多选
        /// </summary>
    public bool IsMult
    { get; set; }
        /// <summary>
        /// 对应的资源是否支持实例授权
        /// </summary>
    public bool InstanceSelectable
    { get; set; }
        /// <summary>
        /// 对应的资源是否支持条件授权
        /// </summary>
    public bool ConditionSelectable
    { get; set; }
        /// <summary>
        /// 对应资源是否支持列授权
        /// </summary>
    public bool ColumnsSelectable
    { get; set; }
}
    /// <summary>
     /// 数据权限Action
     /// </summary>
   public class FuncPermissionInfoAction : ActionBase
    {


        /// <summary>
        /// Services and the metadata action are static, so they are resolved once per type and
        /// shared by every request this action handles.
        /// </summary>
        private static readonly IOptRuleService _svc = ServiceFactory.GetService<IOptRuleService>();
        private static readonly IDataResourceService _res_svc = ServiceFactory.GetService<IDataResourceService>();
       private static readonly MetaDataAction metaAction = new MetaDataAction();
       private static readonly IMateDataServiceService metaSvc = ServiceFactory.GetService<IMateDataServiceService>();

       private static readonly IFunctionsService funcSvc = ServiceFactory.GetService<IFunctionsService>();
       private static readonly IFnGroupService _fnGrpSvc = ServiceFactory.GetService<IFnGroupService>();

       /// <summary>
       /// Adapter types whose rules hold plain values (bool, date-time, number). GetDetailInfo
       /// returns only the rule for these, with no tree, paging or key information.
       /// </summary>
       private static readonly string[] valAdapter = new string[] { "#BoolAdapter", "#DateTimeAdapter", "#NumAdapter" };
       /// <summary>
       /// Full codes of organization resources. GetDetailInfo shows these as non-paged trees keyed
       /// by the type name in the resource descriptor.
       /// </summary>
       private static readonly string[] orgAdapter = new string[] { "#Org.Dept", "#Org.DeptUser", "#Org.OrgUnit" };

       /// <summary>
       /// 注册数据规则
       /// </summary>
       /// <param name="ogu">组织单位数组</param>
       /// <param name="funcs">功能点或功能组数组</param>
       /// <param name="isAll">是否全部</param>
       /// <param name="isDefRes">是否低基类的资源到子资源</param>
       /// <param name="IsInherit">是否继承</param>
       /// <returns></returns>
       public RegRuleRetVal RegOptRule(List<OguParams> ogu, List<OptParam> funcs, bool isAll, bool isDefRes, bool IsInherit)
       {
           // The cache is cleared before registering, so cached access-control data is discarded
           // even if registration then fails.
           AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);
           RegParam param = new RegParam();

           // Unlike RegAndAccredit, null ogu or funcs lists are not checked here and throw a
           // NullReferenceException.
           ogu.ForEach(item => { param.Ogus.Add(item); });
           funcs.ForEach(item => { param.funcs.Add(item); });
           // The three flags are copied into RegParam unchanged; the service decides what they
           // mean.
           param.isAll = isAll;
           param.isDefRes = isDefRes;
           param.IsInherit = IsInherit;
           return _svc.RegRules(param);
       }

       /// <summary>
       /// 注册规则而且分链接
       /// </summary>
       /// <param name="ogu">组织单元数组</param>
       /// <param name="funcs">功能点或功能组数组</param>
       /// <param name="Details">实例数组</param>
       /// <param name="isAll">是否全部</param>
       /// <param name="isDefRes">是否将基类的资源设为资源基类</param>
       /// <param name="IsInherit">是否继承</param>
       /// <returns></returns>
       public long[] RegAndAccredit(List<OguParams> ogu, List<OptParam> funcs, OptRuleDetail[] Details, bool isAll, bool isDefRes, bool IsInherit)
       {
           AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);
           RegParam param = new RegParam();
           // A null ogu, funcs or Details argument is skipped rather than copied, so any of them
           // may be omitted.
           if (ogu != null)
           {
               ogu.ForEach(item => { param.Ogus.Add(item); });
           }

           if (funcs != null)
           {
               funcs.ForEach(item => { param.funcs.Add(item); });
           }


           if (Details != null)
           {
               Details.ToList().ForEach(item => { param.Details.Add(item); });
           }
           param.isAll = isAll;
           param.isDefRes = isDefRes;
           param.IsInherit = IsInherit;
           return _svc.RegAndAccredit(param);
       }

       /// <summary>
       /// 判断规则是否来自同一资源,如果是,可否设置列或指定实例
       /// </summary>
       /// <param name="ids"></param>
       /// <returns></returns>
       public MultSelectCfg IsFromSameResource(long[] ids)
        {

          DataResource[] list = _svc.GetResourceByRuleIDS(ids);

            // Defaults have every selectable flag off and assume the rules share one resource.
            // IsMult is true for more than one id: 3 ids give true, 1 gives false. ids must not be
            // null.
            MultSelectCfg cfg = new MultSelectCfg()
            {
                ConditionSelectable=false,
                InstanceSelectable=false,
                ColumnsSelectable=false,
                IsMult = ids.Count() > 1,
                IsSameRes= true,
            };

            // Exactly one returned resource counts as all rules sharing it. Zero or several
            // returned resources clear IsSameRes and leave every other flag false.
            if (list.Count()!=1)
            {
                cfg.IsSameRes= false;
            }
            else
            {
                var resource = ServiceFactory.GetService<IDataResourceService>().GetDetail(list.First().ResourceId);
                // Each capability counts as enabled when the resource value is zero or greater, so
                // only a negative value turns that mode off. For example, 0 gives true and -1
                // gives false.
                cfg.ColumnsSelectable = resource.ColumnsSelectable >= 0;
                cfg.ConditionSelectable = resource.ConditionSelectable >= 0;
                cfg.InstanceSelectable = resource.InstanceSelectable >= 0;
                cfg.IsSameOpType = true;
            }

            return cfg;
        }

       /// <summary>
       /// 按条件分页查询
       /// </summary>
       /// <param name="Condition"></param>
       /// <param name="pageSize"></param>
       /// <param name="pageIndex"></param>
       /// <param name="needCount"></param>
       /// <returns></returns>
       public RuleViewItemList GetPageListByPoco(FuncPerCondition Condition, int pageSize, int pageIndex, bool needCount)
       {
           // An empty Criteria is passed, so all filtering comes from Condition.
           IPagedList pager = _svc.GetPageListByPoco(new Criteria(), Condition, pageSize, pageIndex, needCount);

           // The page's entities must be a List<OptRuleQuery>. Any other type gives null here, and
           // the Select below then throws.
           var items = pager.Entities as List<OptRuleQuery>;

           // Each query row is flattened into a RuleViewItem, and columns from different object
           // kinds are merged with ??. The name comes from the user, then the department, role and
           // role group. The full name comes from the user's or department's full department name,
           // then the role group's or role's parent group. Resource name and adapter type prefer
           // the group resource over the plain resource.
           var list = items.Select<OptRuleQuery, RuleViewItem>(item =>
                                                                   {
                                                                       // Status, OptType and OguType are cast directly from
                                                                       // the stored integers. The sex and department
                                                                       // node-type lookups become their Name, or an empty
                                                                       // string when absent.
                                                                       RuleViewItem result = new RuleViewItem()
                                                                                                 {
                                                                                                     Inherit =
                                                                                                         item.Inherit,
                                                                                                     IsAll =
                                                                                                         item.IsAll,
                                                                                                     IsAudited =
                                                                                                         item.IsAudited,
                                                                                                     ModuleName =
                                                                                                         item.
                                                                                                             ModuleTree_Name,
                                                                                                     Suspend =
                                                                                                         item.Suspend,
                                                                                                     OguCode =
                                                                                                         item.ObjCode,
                                                                                                     OguFullName =
                                                                                                         item.
                                                                                                             UserFullDeptName
                                                                                                         ??
                                                                                                         item.
                                                                                                             DeptFullDeptName
                                                                                                         ??
                                                                                                         item.
                                                                                                             RoleGroup_ParentGroupName
                                                                                                         ??
                                                                                                         item.
                                                                                                             RoleParentGroupName,
                                                                                                     OguName =
                                                                                                         item.
                                                                                                             UserRel_OrgUser_Name
                                                                                                         ??
                                                                                                         item.
                                                                                                             Dept_Name
                                                                                                         ??
                                                                                                         item.
                                                                                                             Role_Name
                                                                                                         ??
                                                                                                         item.
                                                                                                             RoleGroup_Name,
                                                                                                     OguType =
                                                                                                         (OguType)
                                                                                                         item.
                                                                                                             ObjectType,
                                                                                                     OptName =
                                                                                                         item.OptName,
                                                                                                     OptType =
                                                                                                         (OptType)
                                                                                                         item.OptType,
                                                                                                     UserGander =
                                                                                                         item.
                                                                                                             LinkUser_Sex !=
                                                                                                         null
                                                                                                             ? item.
                                                                                                                 LinkUser_Sex
                                                                                                                 .Name
                                                                                                             : string.
                                                                                                                   Empty,
                                                                                                     ResName =
                                                                                                         item.
                                                                                                             GroupResourceName
                                                                                                         ??
                                                                                                         item.
                                                                                                             Resource_Name,
                                                                                                     ResType =
                                                                                                         item.
                                                                                                             GrpResAdapterType
                                                                                                         ??
                                                                                                         item.
                                                                                                             Resource_AdapterType,
                                                                                                     RuleId = item.RuleId,
                                                                                                     DeptNodeType =
                                                                                                         item.Dept_NodeType !=
                                                                                                         null
                                                                                                             ? item.
                                                                                                                 Dept_NodeType.
                                                                                                                 Name
                                                                                                             : string.
                                                                                                                   Empty,
                                                                                                     Status =
                                                                                                         (RuleState)
                                                                                                         item.Status
                                                                                                 };
                                                                       // ResId comes from ResourceId alone, without the
                                                                       // group-resource fallback used for ResName and
                                                                       // ResType.
                                                                       result.ResId = item.ResourceId;
                                                                       return result;
                                                                   });
           // Paging figures are copied from the service pager. Entities is created by
           // RuleViewItemList on first access and filled below.
           RuleViewItemList rst = new RuleViewItemList()
           {
               IsFirstPage = pager.IsFirstPage,
               TotalCount = pager.TotalCount,
               IsLastPage = pager.IsLastPage,
               PageCount = pager.PageCount,
               PageIndex = pager.PageIndex,
               PageSize = pager.PageSize,
           };
           // Select is deferred, so the row mapping, and any exception it throws, happens during
           // this AddRange.
           rst.Entities.AddRange(list);

           return rst;
       }

       /// <summary>
       /// 批量删除规则
       /// </summary>
       /// <param name="IDs">规则ID数组</param>
       /// <returns>删除数量</returns>
        public int BatchDelRule(long[] IDs)
        {
            // The cache is cleared before deleting, so cached access decisions are dropped even if
            // the delete fails.
            AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);
            return _svc.BatchDelRule(IDs);
        }

       /// <summary>
       /// 批量分配或暂停规则
       /// </summary>
       /// <param name="IDs">规则ID数组</param>
       /// <param name="isSuspend">是否暂停</param>
       /// <returns>影响数量</returns>
        public int BatchSuspendRule(long[] IDs, bool isSuspend)
        {
            // The same isSuspend flag applies to every id in the batch.
            AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);
            return _svc.BatchSuspendRule(IDs, isSuspend);
        }

 
       /// <summary>
       /// Clears the access-control cache, then audits the given rules through the service and
       /// returns the ids it reports.
       /// </summary>
       public long[] AuditPermit(long[] IDS)
       {
           AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);return _svc.AuditPermit(IDS);
       }


       /// <summary>
       /// 单条规则授权链接
       /// </summary>
       /// <param name="info">规则实体</param>
       /// <param name="Details">规则实例授权数组</param>
       /// <returns>是否成功</returns>
       public bool SingleAccredit(AccreditInfo info, OptRuleDetail[] Details)
       {
           // The adapter type decides where TypeName comes from, and Adapter.Type must not be
           // null. For OrgAdapter the name is read from the JSON descriptor. For any other adapter
           // it is the metadata collection's name, and KeyName becomes "Collection.Property" from
           // the first property marked IsKey, for example "Order.Id". If no key property exists,
           // KeyName keeps whatever the caller supplied.
           if (info.Adapter.Type.Equals("OrgAdapter"))
           {

              // OrgAdapter rules get no KeyName on this path.
              var desc = JsonSerializer.ToObject(new EntityDescript(),info.Adapter.Descript);
               info.TypeName = desc.TypeName;

           }else
           {
               // md is both named and enumerable: its Name gives TypeName, and its items are
               // scanned for the key property.
               var md = metaAction.GetMetaDataInfo(info.Adapter.Type, info.Adapter.Descript);
               info.TypeName = md.Name;
               foreach (var meta in md)
               {
                   if (meta is VALRELIOEntityPropertyInfo)
                   {
                       var pro = meta as VALRELIOEntityPropertyInfo;
                       if (pro.IsKey)
                       {
                           info.KeyName = string.Format("{0}.{1}", md.Name, pro.Name);
                           break ;
                       }
                   }
               }
           }
                      // The cache is cleared only after the metadata lookups succeed, so a failure
                      // there leaves it untouched. The service then stores the rule with its
                      // instance details.
                      AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);
           return _svc.SingleAccredit(info, Details);
       }

       /// <summary>
       /// 批量链接规则授权
       /// </summary>
       /// <param name="info"></param>
       /// <param name="Details"></param>
       /// <returns></returns>
        public bool BatchAccredit(AccreditInfo info, OptRuleDetail[] Details)
        {

            // TypeName and KeyName are resolved exactly as in SingleAccredit, and the shared info
            // is then handed to the service's batch accredit.
            if (info.Adapter.Type.Equals("OrgAdapter"))
            {

                var desc = JsonSerializer.ToObject(new EntityDescript(), info.Adapter.Descript);
                info.TypeName = desc.TypeName;

            }
            else
            {
                var md = metaAction.GetMetaDataInfo(info.Adapter.Type, info.Adapter.Descript);
                info.TypeName = md.Name;
                foreach (var meta in md)
                {
                    if (meta is VALRELIOEntityPropertyInfo)
                    {
                        var pro = meta as VALRELIOEntityPropertyInfo;
                        if (pro.IsKey)
                        {
                            info.KeyName = string.Format("{0}.{1}", md.Name, pro.Name);
                            break;
                        }
                    }
                }
            }
            // As in SingleAccredit, the cache is cleared only once metadata resolution has
            // succeeded.
            AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);
            return _svc.BatchAccredit(info, Details);
        }

       /// <summary>
       /// 批量数值规则授权
       /// </summary>
       /// <param name="IDs">规则ID数组</param>
       /// <param name="RuleData">规则数据或数值范围</param>
       /// <param name="RuleXml">规则Xml</param>
       /// <param name="IsAll">是否为全部</param>
       /// <param name="IsDefRes">是否低级资源设置为高级资源的基类</param>
       /// <param name="IsSetResRange">是否受资源的权限范围限制</param>
       /// <param name="IsInherit">是否继承</param>
       /// <param name="ValType">数据类型</param>
       /// <returns>是否成功</returns>
        public bool BatchValueAccredit(long[] IDs, string RuleData, string RuleXml, bool IsAll, bool IsDefRes, bool IsSetResRange, bool IsInherit,int ValType)
        {
           // Every argument goes to the service unchanged; the service interprets the rule data,
           // the XML and ValType.
           AuthCache.ClearCache(AuthCacheType.FunctionAccessControl);
           return _svc.BatchValueAccredit(IDs,RuleData,RuleXml,IsAll,IsDefRes,IsSetResRange,IsInherit,ValType);
        }

       /// <summary>
       /// Combines two metadata views for the rule editor. One is the set of entities the rule
       /// already selects, found with an "$ids:" query built from its details. The other is the
       /// adapter's property metadata.
       /// </summary>
       public MetaDataInfo GetMetaDataInfo(string AdapterType, string Descript, long RuleID)
        {
            MetaDataInfo rst = new MetaDataInfo();
            // The rule's detail list supplies the object ids used in the query.
            var rule = _svc.GetEntity(RuleID);
            rst.VisibleMetadata = metaAction.GetSelectedDataList(AdapterType, Descript, BuildQueryExp(rule));
            rst.MetaInfo = metaAction.GetMetaDataInfo(AdapterType, Descript);
            return rst;
        }

 
       /// <summary>
       /// Finds the data resource behind a rule through its function or, when the function is
       /// absent, its function group, and loads the Descript large field too. A rule with neither
       /// throws an AuthBizException with INVALID_PARAMS.
       /// </summary>
       private DataResource GetResource(OptRule rule)
       {
       long resId;
           if (rule.Functions!=null)
           {
               resId = rule.Functions.Resource.ResourceId;
           }
           else if(rule.FnGroup!=null)
           {
               resId = rule.FnGroup.Resource.ResourceId;
           }
           else
           {
               throw new Biz.BizException.AuthBizException(Biz.BizException.AuthBizException.INVALID_PARAMS);
           }

           var res = _res_svc.GetEntityWithLob(resId,"Descript");
           // Both collections are emptied on the returned object, so the detail built from it
           // carries no functions or module relations.
           res.Functions.Clear();
           res.ResModuleRels.Clear();
           return res;
       }

       /// <summary>
       /// 获取规则详细信息
       /// </summary>
       /// <param name="ID">规则Id</param>
       /// <returns>规则详细信息</returns>
       public FuncRuleDetailInfo GetDetailInfo(long ID)
       {
           // The RuleData large field is requested explicitly together with the rule.
           OptRule rule = _svc.GetEntityWithLob(ID: ID, propertyNames: "RuleData");

           DataResource res = GetResource(rule);

           // The trimmed resource replaces the one on the function or group, so the returned rule
           // carries its Descript.
           if (rule.Functions!=null)rule.Functions.Resource = res;
           else if (rule.FnGroup != null) rule.FnGroup.Resource = res;

           // Value-adapter rules stop here, and the detail holds only the rule with every other
           // flag at its default.
           if (valAdapter.Any(item => item.Equals(res.AdapterType)))
               return new FuncRuleDetailInfo { Rule = rule };

           // The metadata service decides from the adapter type and descriptor whether script
           // functions are allowed.
           bool isScriptFnAble =metaSvc.ScriptFnSupported(adapter:res.AdapterType,descript: res.Descript);

           // Organization resources are recognized by full code rather than adapter type. They are
           // always shown as a non-paged tree, keyed by the descriptor's TypeName.
           if (orgAdapter.Any(item => item.Equals(res.FullCode)))
           {
               var desc = JsonSerializer.ToObject(new EntityDescript(), res.Descript);

               return new FuncRuleDetailInfo
               {
                   Rule=rule,
                   TreeAble = true,
                   PageAble = false,
                   IsScriptFnAble = isScriptFnAble,
                   KeyFied = desc.TypeName
               };
           }
           
           // ImageTarget, when set, replaces Descript as the descriptor used to find the metadata
           // controller.
           string descript = string.IsNullOrEmpty(res.ImageTarget) ? res.Descript : res.ImageTarget;
           var ctrl = MetaDataAction.GetCtrl(res.AdapterType, descript);
           string keyField =string. Empty;

           // Without a controller, the key stays empty and tree and paging are off. A controller
           // whose metadata is not a VALRELIOEntityPropertyInfoCollection still sets tree and
           // paging but leaves the key empty. Otherwise the key becomes
           // "CollectionName.KeyPropertyName".
           if(ctrl!=null)
           {
               var md = ctrl.GetMetaInfoList() as VALRELIOEntityPropertyInfoCollection;
               if(md!=null)
               {
                keyField = string.Format("{0}.{1}", md.Name, md.KeyProperty.Name);
                 
               }
           }

           return new FuncRuleDetailInfo
           {
               Rule = rule,
               KeyFied = keyField,
               TreeAble = ctrl != null ? ctrl.TreeFormatAble : false,
               PageAble = ctrl != null ? ctrl.PageFormatAble:false,
               IsScriptFnAble = isScriptFnAble
           };
       }

       /// <summary>
       /// 构造查询语句
       /// </summary>
       /// <param name="rule"></param>
       /// <returns></returns>
       static string BuildQueryExp(OptRule rule)
        {
            // For example, details with ObjIDs 5 and 9 give "$ids:5,9"; no details give "$ids:".
            StringBuilder sb = new StringBuilder(string.Empty);
            sb.Append("$ids:");
            // rule.OptRuleDetails must not be null, because its count is read directly.
            for (int i = 0; i < rule.OptRuleDetails.Count; i++)
            {
                sb.Append(rule.OptRuleDetails[i].ObjID);
                sb.Append(",");
            }
            // Without this check, an empty detail list would lose the colon from "$ids:".
            if (rule.OptRuleDetails.Count > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();

        }
 
    }
}
