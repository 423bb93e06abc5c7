/*
 * Exposes template operations to the web layer, mostly by passing calls straight through to an
 * ITemplateService, and builds the front-end model for a single template. GetEntity and
 * GetEmptyEntity both load a Template and hand it to BuildDetails, which picks a branch by the
 * resource's adapter type. Value adapters get null, the org adapter gets a tree model, and other
 * adapters get metadata, the selected data, and paging or tree flags read from the adapter's
 * control. The selected data is found with the ID expression from BuildQueryExp. The metadata
 * action and the two metadata services are static and shared by all instances.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Auth.Biz.Res.Tpl.Entities;
using VALRELIO.Runtime.WebUI.Controllers;
using System.Text;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Res.Tpl.Services;

namespace VALRELIO.Auth.Action.AuthCenter
{
    /// <summary>
    /// 查询，列表修改控制类
    /// </summary>
    public class TemplateAction : ActionBase
    {
        /// <summary>
        /// Per-instance service used by every pass-through method below; BuildDetails also uses the
        /// static services declared further down.
        /// </summary>
        private readonly ITemplateService svc = ServiceFactory.GetService<ITemplateService>();

        /// <summary>
        /// 批量更新模板
        /// </summary>
        /// <param name="t">模板切片</param>
        public void BatchUpdateEntity(Template[] t)
        {
            svc.BatchUpdateEntity(t);
        }

        public bool IsDitto(string TmpName,long ResID)
        {
            // True when at least one template has both this name and this resource, so a caller
            // can reject a duplicate name within one resource.
            Filter f = Filter.Equal("TemplateName", TmpName);
            f &= Filter.Equal("Resource", ResID);


            return svc.GetEntityListCount(new Criteria().SetFilter(f)) > 0;

        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="t">删除模板切片</param>
        public void BatchDeleteEntity(long[] t)
        {
            svc.BatchDeleteEntity(t);
        }

        /// <summary>
        /// 批量授权
        /// </summary>
        /// <param name="Info">授权信息</param>
        /// <param name="Details">授权方案</param>
        /// <returns>成功或者失败</returns>
        public bool BatchAccredit(AccreditInfo Info, TemplateDetails[] Details)
        {
            return svc.BatchAccredit(Info, Details);
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <param name="PageIndex">页索引</param>
        /// <param name="PageSize">页大小</param>
        /// <param name="NeedCount">是否记录总数</param>
        /// <returns>分页集合</returns>
        public IPagedList GetPagedListByPoco(FuncPerCondition Condition, int PageIndex, int PageSize, bool NeedCount)
        {
            return svc.GetPagedListByPoco(Condition, PageIndex, PageSize, NeedCount);
        }

        /// <summary>
        /// 以ResourceId为条件查询
        /// </summary>
        /// <param name="ResourceID">资源ID</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="PageIndex">索引</param>
        /// <returns></returns>
        public IPagedList GetListByResourceID(long ResourceID, int pageSize, int PageIndex)
        {

            // Filters on the resource key column directly, unlike the other queries here, which
            // compare the Resource property. The argument order is page size then index, the
            // reverse of GetPagedListByPoco.
            Filter f = Filter.Equal("Resource_ResourceId", ResourceID);

            // The query service is looked up by name and cast with as; if the lookup yields
            // another type, tSvc is null and the next line throws.
            var tSvc = ServiceFactory.GetService("VALRELIO.Auth.Biz.Res.Tpl.TemplateQuery") as IQueryEntityService;

            return tSvc.GetPagedEntityList(new Criteria().SetFilter(f), pageSize, PageIndex,true);
        }


        /// <summary>
        /// 以ResourceId为条件查询
        /// </summary>
        /// <param name="id">资源ID</param>
        /// <returns></returns>
        public Template[] GetTemplatesByID(long id)
        {
            // Despite the method name, id is matched against the template's Resource, so this
            // returns every template of that resource, or an empty array.
            Filter f = Filter.Equal("Resource", id);
            return svc.GetEntityList(new Criteria().SetFilter(f)).ToArray();
        }

        /// <summary>
        /// 插入实体
        /// </summary>
        /// <param name="t">实体</param>
        /// <returns>实体主键</returns>
        public long InsertEntity(Template t)
        {
            return svc.InsertEntity(t);
        }

        /// <summary>
        /// 更新实体
        /// </summary>
        /// <param name="t">模板</param>
        public void UpdateEntity(Template t)
        {
            // Delegates to the service's SaveChanges, not to an UpdateEntity method.
            svc.SaveChanges(t);
        }

        public long UnForceInsertEntity(Template t)
        {
            return svc.UnForceInsertEntity(t);
        }

        public long ForceInsertEntity(Template t)
        {
            return svc.ForceInsertEntity(t);
        }

        /// <summary>
        /// 以ResourceId为条件查询获取空实体
        /// </summary>
        /// <param name="ResKey">资源</param>
        /// <returns></returns>
        public TemplateRuleDetais GetEmptyEntity(long ResKey)
        {
            // Gets an unsaved template for the resource and builds the same front-end model as
            // GetEntity, so a new template is edited with the same metadata and variables.
            return BuildDetails(svc.GetEmptyEntityByResourceId(ResKey));
        }

        /// <summary>
        /// 根据资源加载模板
        /// </summary>
        /// <param name="TemplateID">资源主键</param>
        /// <returns>模板对象</returns>
        public TemplateRuleDetais GetEntity(long TemplateID)
        {
            return BuildDetails(svc.GetDetail(TemplateID));
        }


        /// <summary>
        /// Created once with the type and shared by all instances; BuildDetails reads metadata,
        /// selected data and script functions through these.
        /// </summary>
        private static readonly MetaDataAction metaAction = new MetaDataAction();
        private static readonly IDataResourceService resSvc = ServiceFactory.GetService<IDataResourceService>();
        private static readonly IMateDataServiceService metaSvc = ServiceFactory.GetService<IMateDataServiceService>();

        /// <summary>
        /// 构造返回前端模型
        /// </summary>
        /// <param name="template">规则</param>
        /// <returns>细节</returns>
        private TemplateRuleDetais BuildDetails(Template template)
        {
            // The template and its Resource must be non-null; every branch below reads Resource fields
            // without checks.
            string adapter = template.Resource.AdapterType;

            // Matches the adapter type exactly against ValAdapter; for these value types no model
            // is built and callers get null.
            if (ValAdapter.Any(item => item.Equals(adapter)))
            {
                return null;
            }

            // Asked once for both branches. The org branch stores it but fills VariableList
            // regardless, while the other branch fills it only when this is true.
            bool ScriptEnable = metaSvc.ScriptFnSupported(template.Resource.AdapterType, template.Resource.Descript);

            #region 组织接口规则
            if (template.Resource.AdapterType.Equals("OrgAdapter"))
            {
                // The resource's Descript is JSON; its TypeName becomes the key field, and the org
                // model is a tree with no paging, data or metadata.
                EntityDescript desc = Serialization.JsonSerializer.ToObject(new EntityDescript(), template.Resource.Descript);
                TemplateRuleDetais orgDetails = new TemplateRuleDetais()
                {
                    PageAble = false,
                    TreeAble = true,
                    Rule = template,
                    IsScriptFnAble = ScriptEnable,
                    KeyFied = desc.TypeName,
                    VariableList = new List<AuthResEntity>()
                };

                orgDetails.VariableList.AddRange(metaSvc.GetScriptFunctions(template.Resource.AdapterType, template.Resource.Descript));

                return orgDetails;
            }
            #endregion

            #region 普通借口规则
            IGTPPropertyInfoCollection metaInfo = metaAction.GetMetaDataInfo(template.Resource.AdapterType, template.Resource.Descript);
            var dataInfo = metaAction.GetSelectedDataList(template.Resource.AdapterType, template.Resource.Descript, BuildQueryExp(template));
            // A non-empty ImageTarget replaces Descript when looking up the control, so paging,
            // tree and key-field info can come from a different description than the metadata
            // above.
            string tg = string.IsNullOrEmpty(template.Resource.ImageTarget) ? template.Resource.Descript : template.Resource.ImageTarget;
            var ctrl = MetaDataAction.GetCtrl(template.Resource.AdapterType, tg);



            string KeyField = string.Empty;
            if (ctrl != null)
            {
                var obj = ctrl.GetMetaInfoList() as VALRELIOEntityPropertyInfoCollection;
                if (obj != null)
                {
                    // The key field is the collection name and its key property joined by a dot,
                    // so Order and OrderId give "Order.OrderId". It stays empty when there is no
                    // control or the metadata list is not this collection type.
                    KeyField = string.Format("{0}.{1}", obj.Name, obj.KeyProperty.Name);
                }
            }


            // Without a control, paging and tree display are both off.
            TemplateRuleDetais details = new TemplateRuleDetais()
            {

                DataInfo = dataInfo,
                MetaInfo = metaInfo,
                PageAble = ctrl != null ? ctrl.PageFormatAble : false,
                TreeAble = ctrl != null ? ctrl.TreeFormatAble : false,
                Rule = template,
                IsScriptFnAble = ScriptEnable,
                KeyFied = KeyField,
                VariableList = new List<AuthResEntity>()

            };
            #endregion

            if (details.IsScriptFnAble)
            {
                details.VariableList.AddRange(metaSvc.GetScriptFunctions(template.Resource.AdapterType, template.Resource.Descript));

            }

            return details;
        }

        /// <summary>
        /// 构造查询表达式
        /// </summary>
        /// <param name="rule">模板</param>
        /// <returns></returns>
        static string BuildQueryExp(Template rule)
        {
            // Builds the expression handed to GetSelectedDataList: the "$ids:" prefix, then each
            // detail's ObjID followed by a comma.
            StringBuilder builder = new StringBuilder(string.Empty);
            builder.Append("$ids:");
            for (int i = 0; i < rule.TemplateDetails.Count; i++)
            {
                builder.Append(rule.TemplateDetails[i].ObjID);
                builder.Append(",");
            }

            // Drops the trailing comma, so two details with ObjIDs 5 and 7 give "$ids:5,7". With
            // no details it gives "$ids:".
            if (rule.TemplateDetails.Count > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }
            return builder.ToString();
        }



        /// <summary>
        /// Adapter types for which BuildDetails returns null; entries are compared with exact
        /// string equality.
        /// </summary>
        private static string[] ValAdapter = new string[]
        {
            "#BoolAdapter",
            "#DateTimeAdapter",
            "#NumAdapter"
        };

        private static string[] OrgAdapter = new string[]
        {
            "#Org.OrgUnit",
            "#Org.DeptUser",
            "#Org.Dept"
        };
    }
}
