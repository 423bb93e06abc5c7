/*
 * Handles resource permission rules: paging, registering, deleting, suspending and batch granting,
 * each forwarded to a resource rule service held by the instance. GetDetailInfo combines a rule
 * with the display flags, selected objects and metadata that MetaDataAction derives from the
 * rule's adapter type and descriptor. BatchAccredit first resolves the key property name of the
 * resource's entity from that metadata, then passes the grant to the service.
 */
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Services;
using VALRELIO.Auth.Biz.Res.Per.Entities;
using VALRELIO.Auth.Biz.Res.Per.Services;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.Biz.Service;
using System.Collections.Generic;
using VALRELIO.Auth.Core;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Adapter.DataClient;
using System.Text;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Action.AuthCenter
{
    public class ResPermissionInfoAction : ActionBase
    {
        /// <summary>
        /// Resolved per instance, unlike the MetaDataAction below, which is static and has no
        /// instance fields.
        /// </summary>
        private readonly IResourceRuleService _svc =
             ServiceFactory.GetService<IResourceRuleService>();

        private static readonly MetaDataAction metaAction = new MetaDataAction();

        public IWebUIPager GetPageListByPoco(VALRELIO.Auth.Biz.Fn.Per.Entities.FuncPerCondition condition, int pageSize, int pageIndex, bool needCount)
        {
            IPagedList svcPager = _svc.GetPageListByPoco(condition, pageSize, pageIndex, needCount);
            return GetPager(svcPager);
        }
        
        public long[] RegInfoEntities(List<OguParams> ogus,List<ResParams> resources,bool isAll,long labelID, bool IsDefault, bool IsInherit)
        {
            // ToArray throws if ogus or resources is null; the second and fourth arguments are
            // always passed as null.
            return _svc.RegRules(ogus.ToArray()
                , null
                , resources.ToArray()
                , null
                , isAll
                , labelID
                ,IsDefault
                ,IsInherit);
        }

        /// <summary>
        /// 连接detail加载的时候用到
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ResRuleDetailInfo GetDetailInfo(long id)
        {
            ResourceRule resourceRule = _svc.GetDetail(id);
            // Any adapter type containing "#", such as "#DateTimeAdapter" or "#NumAdapter" handled
            // in MetaDataAction, returns only the rule, with paging, tree, data and metadata left
            // unset.
            if (resourceRule.Resource.AdapterType.Contains("#"))
            {
                return new ResRuleDetailInfo { Rule = resourceRule };
            }
            ResourceController ctrl = MetaDataAction.GetCtrl(resourceRule.Resource.AdapterType, resourceRule.Resource.Descript);
            // Without a controller both flags fall back to false.
            bool PageAble = ctrl!=null?ctrl.PageFormatAble:false;
            bool TreeAble = ctrl != null ? ctrl.TreeFormatAble : false;


            // For DataClientAdapter the JSON descriptor overrides the controller's flags: a child
            // relation is shown paged, and any other relation is shown as a tree.
            if (resourceRule.Resource.AdapterType == "DataClientAdapter")
            {
                DataJsonContract info = JsonSerializer.ToObject(new DataJsonContract(), resourceRule.Resource.Descript);
               
                if (info.RelationType == DataRelationType.child)
                {
                    TreeAble = false;
                    PageAble = true;
                }
                else
                {
                    TreeAble = true;
                    PageAble = false;
                }
            }
            return new ResRuleDetailInfo
            {
                Rule = resourceRule,
                DataInfo = resourceRule.Resource.AdapterType.Contains("#") ? null : metaAction.GetSelectedDataList(resourceRule.Resource.AdapterType, resourceRule.Resource.Descript,BuildExp(resourceRule)),
                MetaInfo = resourceRule.Resource.AdapterType.Contains("#") ? null : metaAction.GetMetaDataInfo(resourceRule.Resource.AdapterType, resourceRule.Resource.Descript),
                PageAble = PageAble,
                TreeAble = TreeAble
            };
        }

        /// <summary>
        /// Builds the selection filter for GetSelectedDataList as "$ids:" followed by the detail
        /// object IDs joined by commas; IDs 1, 2, 3 give "$ids:1,2,3", and no details give "$ids:".
        /// </summary>
        private static string BuildExp(ResourceRule rule)
        {
            //$ids:1,2，3
            StringBuilder exp = new StringBuilder("$ids:");
            for (int i = 0; i < rule.ResRuleDetails.Count; i++)
            {
                exp.AppendFormat("{0},", rule.ResRuleDetails[i].ObjID);
            }

            if (rule.ResRuleDetails.Count > 0)
            {
                // Drops the trailing comma left by the loop; this is skipped when no ID was
                // appended.
                exp.Remove(exp.Length - 1, 1);
            }
            return exp.ToString();
        }

        public int BatchDelete(long[] IDS)
        {
            return _svc.BatchDelete(IDS);
        }

        public bool BatchSuspend(long[] IDS,bool IsSuspend)
        {
            return _svc.BatchSuspend(IDS, IsSuspend);
        }



        public bool BatchAccredit(AccreditInfo info, ResRuleDetails[] Details)
        {
            // KeyName starts as the adapter type and becomes the metadata name when metadata
            // exists. It then becomes "Name.Property" for a VALRELIOEntityPropertyInfo marked
            // IsKey, so metadata named Dept with key property Id gives "Dept.Id".
            IGTPPropertyInfoCollection meta = metaAction.GetMetaDataInfo(info.Adapter.Type, info.Adapter.Descript);
            info.KeyName = info.Adapter.Type;
            if (meta != null)
            {
                info.KeyName = meta.Name;
                foreach (IGTPPropertyInfo item in meta)
                {
                    if (item is VALRELIOEntityPropertyInfo)
                    {
                        var val = item as VALRELIOEntityPropertyInfo;
                        if (val.IsKey)
                        {
                            info.KeyName = string.Format("{0}.{1}", meta.Name, val.Name);
                            // Stops at the first key property, so any later key property is
                            // ignored.
                            break;
                        }
                    }

                }
            }

            return _svc.BatchAccredit(info, Details);
        }

        public bool BatchValueAccredit(long[] IDS, string RuleData,string RuleXml, bool IsAll, bool IsDefault, bool IsInherit, long LabelID)
        {
            return _svc.BatchValueAccredit(IDS, RuleData,RuleXml,IsDefault, IsAll, IsInherit, LabelID);
        }
    }

    /// <summary>
    /// Returned by GetDetailInfo; the inherited members carry the paging and tree flags, the data
    /// and the metadata, and this type adds the rule itself.
    /// </summary>
    public class ResRuleDetailInfo : RuleDetailInfo
    {
        public ResourceRule Rule { get; set; }
    }
}
