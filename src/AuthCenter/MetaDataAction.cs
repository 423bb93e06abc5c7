/*
 * Exposes metadata, data lists, tree nodes and script functions for resource adapters named by an
 * adapter type and descriptor, mostly by forwarding to one metadata service held in a static
 * field. Login looks up a user relation by ID and, when one is found, installs a new session
 * context and session adapter for that user. GetOptRuleDescriptInfo and GetTemplateDescriptInfo
 * load an operation rule or a template and collect its rule details. They then hand these to
 * GetDescriptInfo, which picks a formatter by the resource's adapter type to build a localized
 * readable description. Localized words come from a resource-string object that is created once
 * and reused across calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Biz.Res;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Auth.Biz.Res.Per.Services;
using VALRELIO.Auth.Biz.Fn.Per.Services;
using VALRELIO.Auth.Core;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Auth.ViewFormatter;

using System.Collections;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Lang;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Org.Entities;

namespace VALRELIO.Auth.Action.AuthCenter
{
    /// <summary>
    /// Instance methods keep no state of their own, and every service call goes through the static
    /// fields below, so all instances share the same service objects.
    /// </summary>
    public class MetaDataAction : ActionBase
    {
        /// <summary>
        /// Metadata service resolved once, when the type is initialized, and shared by every
        /// instance and static method; most methods here are one-line forwards to it.
        /// </summary>
        private static readonly IMateDataServiceService imd =
                        ServiceFactory.GetService<IMateDataServiceService>();

        private static readonly VALRELIO.Org.Services.IDeptService deptSvc =
            ServiceFactory.GetService<VALRELIO.Org.Services.IDeptService>();
        /// <summary>
        /// 可用于验证资源适配器的类型和描述是否有效
        /// </summary>
        /// <param name="AdapterType"></param>
        /// <param name="AdapterDesc"></param>
        public static ResourceController GetCtrl(string AdapterType, string AdapterDesc)
        {

            // Static so that ResPermissionInfoAction can get the controller without an instance;
            // there its PageFormatAble and TreeFormatAble flags choose paged or tree display, and
            // a null controller is treated as neither.
            return imd.GetCtrl(AdapterType, AdapterDesc);
        }

        public IResAdapter GetAdapter(string adapterType, string adapterDesc)
        {
            return imd.GetAdapter(adapterType, adapterDesc);
        }

        public bool Login(long UserID)
        {
            // The query service is looked up by name and cast with as, so a missing or different
            // service gives null and the method returns false without touching the session.
            IQueryService qs = ServiceFactory.GetService("VALRELIO.Org.UserRelQuery") as IQueryService;
            if (qs != null)
            {
                // The filter matches UserRelId, not UserId; the session is then built from the
                // UserId of the first matching row, so the argument identifies a user relation
                // record.
                Filter filter = Filter.Equal("UserRelId", UserID);
                List<UserRelQuery> models = qs.GetEntityList(new Criteria().SetFilter(filter))
                        as List<UserRelQuery>;
                // A null list, from a failed cast, and an empty result both fall through to return
                // false.
                if (models != null && models.Count > 0)
                {
                    UserRelQuery model = models.First();
                    // Each successful login gets a fresh GUID in the compact "N" format (32 hex
                    // digits, no hyphens) together with the fixed value 2052.
                    SessionContext ctx = new SessionContext(
                        model.UserId.ToString(), 
                        2052, 
                        Guid.NewGuid().ToString("N"));

                    // The session adapter is set before the session context is assigned, and both
                    // carry the same user ID string.
                    DataContextManager.SetSessionAdapter(new AuthContextAdapter { UserID = model.UserId.ToString() });
                    DataContextManager.SessionContext = ctx;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 根据适配器的类型和描述获取到meta 数据
        /// 数据包含
        /// 1.对象是否需要树形显示，
        /// 2.是否需要分页显示
        /// 3.是否只显示指定个数个资源对象
        /// 4.该适配器或动态实体适配器是否为实例对象
        /// 5.资源对象包含的属性列表
        /// 		a.属性类型
        /// 		b.属性名称
        /// 		c.属性编号（编号时属性对象集合中的位置）
        /// 		d.属性是否为主键型对象
        /// 		e.属性是否显示
        /// 		f.属性类型
        /// 		g.属性编码类型（数字ID，字符串编码等）
        /// 		h.属性编码名
        /// 		i.资源对象中树显示对象使用的属性名
        /// 			1.数字/字符串 ID	-1 --	为获取树显示的子节点为0，或获取下层的树节点为1 用来构造web上树的关系
        /// 			2.显示值--------------	资源名
        /// 			3.排序值--------------	排序index
        /// /// 			4.显示图片路径--	web上树节点显示的图片的路径 网站有特殊的路径要求
        /// 岗位树下：岗位
        /// 			5.岗位图片路径--	岗位前图片路径
        /// 			6.岗位人员图片--	岗位下人员图片路径
        /// 			7.独立人员图片--	岗位外人员图片路径 或 唯一图片路径时用
        /// 网点ou都用4，5，6，7
        /// 操作时是ou是用7    	分别对应下列图片的路径
        /// imagepath=Themes/Default/resources/StL_Group.gif
        /// ou.image=Themes/Default/resources/StL_Post2.gif
        /// staffer.image-in =Themes/Default/resources/StL_StafferInPost.gif
        /// staffer.image=Themes/Default/resources/StL_StafferOutPost.gif
        /// </summary>
        /// <param name="AdapterType">适配器的类型</param>
        /// <param name="AdapterDesc">适配器中要处理的对象描述编码信息</param>
        /// <returns></returns>
        public IGTPPropertyInfoCollection GetMetaDataInfo(string AdapterType, string AdapterDesc)
        {
            return imd.GetMetaDataInfo(AdapterType, AdapterDesc);
        }


        public IGTPPropertyInfoCollection GetMetaDataInfoByType(string FullType)
        {


            return imd.GetMetaDataInfoByType(FullType);


        }


        public AuthMetaData GetMetaDataByType(string FullType)
        {
            // Resolves an entity adapter for the full type name with the fixed second argument
            // "auth", then reads the authorization metadata through its IMetaInfoAble interface.
            IEntityAdapter ad =
                ResourceAdapterFactory.GetEntityAdapter(FullType, "auth");

            return (ad as IMetaInfoAble).GetAuthMetaData();
        }

        public List<AuthResEntity> GetScriptFunctions(string AdapterType, string AdapterDesc)
        {

            // Script functions from the organization source are gated by the current dispense
            // range: unless DisObjectAll is set, the caller gets an empty list instead of the
            // service's functions, and non-org adapters skip this check.
            var isOrg = imd.IsFromOrgScriptFn(AdapterType, AdapterDesc);

            DispenseRange current;
            if (isOrg)
            {
                // The dispense rule service is resolved on every call, and only when the source is
                // org.
                current = ServiceFactory.GetService<IDispenseRuleService>().GetCurrentDispense();
                if (!current.DisObjectAll)
                {
                    return new List<AuthResEntity>();
                }
            }
            return imd.GetScriptFunctions(AdapterType, AdapterDesc).ToList();
        }



        /// <summary>
        /// Same test that GetScriptFunctions uses to decide whether dispense gating applies.
        /// </summary>
        public bool IsOrgResource(string AdapterType, string AdapterDesc)
        {
            return imd.IsFromOrgScriptFn(AdapterType, AdapterDesc);
        }


        public List<AuthResEntity> GetEntityScriptFunctions(string FullName)
        {


            return imd.GetScriptFunctionsByType(FullName).ToList();
        }


        /// <summary>
        /// 根据适配器的类型和描述获取数据实例表
        /// </summary>
        /// <param name="AdapterType"></param>
        /// <param name="AdapterDesc"></param>
        /// <returns></returns>
        public System.Collections.IList GetDataList(string AdapterType, string AdapterDesc)
        {
            return imd.GetDataList(AdapterType, AdapterDesc);

        }

        public GeneralDataPageInfo GetDataListByType(string type, int PageSize, int PageIndex)
        {
            return imd.GetPageedListByType(type, PageSize, PageIndex);


        }

        public List<TreeNodeItem> GetRootByType(string type)
        {
            return imd.GetRootByType(type).ToList();
        }

        public List<TreeNodeItem> GetChildNodeByType(string type, string pid, string nodeType)
        {
            return imd.GetChildNode(type, pid, nodeType).ToList();
        }

        /// <summary>
        /// 检验适配器的类型和描述的之在库中是否有效
        /// </summary>
        /// <param name="AdapterType"></param>
        /// <param name="AdapterDesc"></param>
        /// <returns></returns>
        public bool Verify(string AdapterType, string AdapterDesc)
        {
            return imd.Verify(AdapterType, AdapterDesc);
        }
        /// <summary>
        /// 根据描述获取已选择的列表
        /// </summary>
        /// <param name="AdapterType"></param>
        /// <param name="AdapterDesc"></param>
        /// <param name="Filter">此处为ORM使用描述。如："mypath1.id:long=1;mypath2.name:string:in=1,2,3,4"</param>
        /// <returns></returns>
        public List<IAuthResEntity> GetSelectedDataList(string AdapterType, string AdapterDesc, string Filter)
        {
           // ResPermissionInfoAction.BuildExp passes a "$ids:1,2,3" style expression here, besides
           // the path form shown in the summary.
           return imd.GetSelectedDataList(AdapterType, AdapterDesc, Filter).ToList();
        }
        public List<TreeNodeItem> GetRootResource(string AdapterType, string AdapterDesc)
        {
            return imd.GetRootResource(AdapterType, AdapterDesc).ToList();
        }
        public List<TreeNodeItem> GetChildResources(string AdapterType, string AdapterDesc, string Pid, string Type)
        {
            return imd.GetChildResources(AdapterType, AdapterDesc, Pid, Type).ToList();
        }

        /// <summary>
        /// 根据适配器类型及其实现类型获取其分页数据数组
        /// </summary>
        /// <param name="AdapterType"></param>
        /// <param name="AdapterDesc"></param>
        /// <param name="PageSize"></param>
        /// <param name="PageIndx"></param>
        ///  <param name="Condition"></param>
        /// <returns></returns>
        public GeneralDataPageInfo GetPagedList(string AdapterType, string AdapterDesc, int PageSize, int PageIndx, string Condition)
        {
            return imd.GetPagedList(AdapterType, AdapterDesc, PageSize, PageIndx, Condition);
            
        }

        public List<TreeNodeItem> GetOguRoot(int type)
        {
            return imd.GetOguRoot(type).ToList();
        }

        public List<TreeNodeItem> GetOguChild(int type, long id,OguType scene)
        {
            return imd.GetOguChild(type, id,scene).ToList();
        }

        /// <summary>
        /// Returns the localized "Unlimited" text when the rule covers everything. Otherwise the
        /// rule's stored data is described against the resource of its function group, or of its
        /// functions when it has no group. An unknown ID or a missing resource gives an empty
        /// string.
        /// </summary>
        public string GetOptRuleDescriptInfo(long optRuleID)
        {
            string descriptInfo = string.Empty;
            var opsvc = VALRELIO.Runtime.Biz.Service.ServiceFactory.GetService<IOptRuleService>();
            var detail = opsvc.GetDetail(optRuleID);
            if (detail != null)
            {
                if (detail.IsAll)
                {
                    return MultLanguage["Unlimited"];
                }
                else
                {
                    // FnGroup takes precedence; Functions is only read when FnGroup is null.
                    var res = detail.FnGroup == null ? detail.Functions.Resource : detail.FnGroup.Resource;
                    if (res != null)
                    {
                        List<RuleDetails> details = new List<RuleDetails>();
                        var cc = detail.OptRuleDetails;
                        if (cc != null)
                        {
                            // OptRuleDetails is a non-generic collection; Cast throws
                            // InvalidCastException if any element is not a RuleDetails.
                            details.AddRange(cc.Cast<RuleDetails>());
                        }
                        descriptInfo = GetDescriptInfo(details, detail.RuleData, res);
                    }
                }
            }

            return descriptInfo;
        }

        /// <summary>
        /// Follows the same steps as GetOptRuleDescriptInfo, but for a template: its
        /// TemplateDetails and TemplateRuleData are described against the template's own resource,
        /// with no unlimited shortcut. An unknown template or a missing resource yields an empty
        /// string.
        /// </summary>
        public string GetTemplateDescriptInfo(long TemplateID)
        {
            string descriptInfo = string.Empty;
            var templateService = VALRELIO.Runtime.Biz.Service.ServiceFactory.GetService<VALRELIO.Auth.Biz.Res.Tpl.Services.ITemplateService>();
            var template = templateService.GetDetail(TemplateID);
            if (template != null)
            {
                var res = template.Resource;
                if (res != null)
                {
                    //获得设置明细
                    List<RuleDetails> details = new List<RuleDetails>();
                    var cc = template.TemplateDetails;
                    if (cc != null)
                    {
                        details.AddRange(cc.Cast<RuleDetails>());
                    }
                    descriptInfo = GetDescriptInfo(details, template.TemplateRuleData, res);
                }
            }
            return descriptInfo;
        }


        #region 

        /// <summary>
        /// 当前语言资源加载
        /// </summary>
        static ResxResourceString MultLanguage
        {
            get
            {
                // Created on first access and cached in _ml for every later call.
                return _ml ?? (_ml = new ResxResourceString("Valrelio.Auth.Web"));
            }
        }

        static CultureInfo Culture
        {
            get
            {
                // Evaluated on every access, so dates are formatted in the current user's
                // preferred language at the time of the call.
                return CultureInfo.GetCultureInfo(VALRELIO.Services.Lang.LangContext.CurrentUserPreferenceLanguageID);
            }
        }

        #endregion

        private static ResxResourceString _ml;


        /// <summary>
        /// Chooses the formatter by exact adapter type. The date and number adapters format the
        /// JSON range held in cdn, and the org and entity adapters list the detail names. Any other
        /// adapter type, or a null resource, gives an empty string.
        /// </summary>
        private static string GetDescriptInfo(List<RuleDetails> details, string cdn, DataResource res)
        {
            string descriptInfo = string.Empty;
            if (res != null)
            {
                switch (res.AdapterType)
                {
                    case "#DateTimeAdapter":
                        descriptInfo = GetDateTimeFormat(cdn);
                        break;
                    case "#NumAdapter":
                        descriptInfo = GetNumberFormat(cdn);
                        break;
                    case "OrgAdapter":
                        descriptInfo = GetOrgFormat(details);
                        break;
                    case "EntityAdapter":
                        descriptInfo = GetEntityFormat(details, cdn);
                        break;
                }
            }

            return descriptInfo;
        }
        

        /// <summary>
        /// Deserializes a LongRange from JSON and joins the enabled bounds with localized words.
        /// For example, EnableBegin with BeginVal 5 and EnableEnd with EndVal 10 give the GreatThan
        /// text plus "5", then the And text, then the LessThan text plus "10". The format string
        /// puts the word before the value.
        /// </summary>
        private static string GetNumberFormat(string range)
        {
            string descriptInfo = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(range))
                {
                    return string.Empty;
                }
                var obj = VALRELIO.Auth.Serialization.JsonSerializer.ToObject(new LongRange(), range);
                StringBuilder descript = new StringBuilder();
                if (obj.EnableBegin)
                {
                    descript.AppendFormat("{1}{0}", obj.BeginVal, MultLanguage["GreatThan"]);
                }
                // The joining word appears only when both bounds are enabled; with neither enabled
                // the result is empty.
                if (obj.EnableBegin && obj.EnableEnd)
                {
                    descript.Append(MultLanguage["And"]);
                }
                if (obj.EnableEnd)
                {
                    descript.AppendFormat("{1}{0}", obj.EndVal, MultLanguage["LessThan"]);
                }
                descriptInfo = descript.ToString();
            }
            catch (Exception) { }
            // If deserialization or formatting throws, the exception is swallowed and descriptInfo
            // is still empty here.
            return descriptInfo;
        }

        /// <summary>
        /// Built the same way as GetNumberFormat, but from a DateRange: each date is written in the
        /// long date pattern "D" for the user's culture and wrapped in square brackets.
        /// </summary>
        private static string GetDateTimeFormat(string range)
        {
            string descriptInfo = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(range))
                {
                    return string.Empty;
                }
                var obj = VALRELIO.Auth.Serialization.JsonSerializer.ToObject(new DateRange(), range);
                StringBuilder descript = new StringBuilder();
                if (obj.EnableBegin)
                {
                    descript.AppendFormat("{1}[{0}]", obj.BeginDate.ToString("D", Culture), MultLanguage["GreatThan"]);
                }
                if (obj.EnableBegin && obj.EnableEnd)
                {
                    descript.Append(MultLanguage["And"]);
                }
                if (obj.EnableEnd)
                {
                    descript.AppendFormat("{1}[{0}]", obj.EndDate.ToString("D", Culture), MultLanguage["LessThan"]);
                }
                descriptInfo = descript.ToString();
            }
            catch (Exception) { }
            // Any exception thrown above is swallowed, leaving the empty string.
            return descriptInfo;
        }

        /// <summary>
        /// Concatenates each detail's Name with no separator. A non-empty ContainType adds a
        /// bracketed suffix: "#" gives the ContainCld text and any other value gives the
        /// OnlyContainCld text. For example, detail A with "#" and detail B with "" give
        /// "A[ContainCld text]B".
        /// </summary>
        private static string GetOrgFormat(List<RuleDetails> detail)
        {
            string descriptInfo = string.Empty;
            if (detail != null && detail.Count > 0)
            {
                StringBuilder descript = new StringBuilder();
                foreach (RuleDetails item in detail)
                {
                    descript.AppendFormat("{0}",item.Name);               
                    if (!string.IsNullOrEmpty(item.ContainType))
                    {
                        descript.AppendFormat("[{0}]",item.ContainType.Equals("#")?MultLanguage["ContainCld"]:MultLanguage["OnlyContainCld"]);
                    }
                }
                descriptInfo = descript.ToString();
            }
            return descriptInfo;
        }

        /// <summary>
        /// Builds the same name list as GetOrgFormat but always ends with a line terminator, so a
        /// null or empty detail list returns Environment.NewLine rather than an empty string.
        /// </summary>
        private static string GetEntityFormat(List<RuleDetails> detail, string RuleCondition)
        {
            StringBuilder descript = new StringBuilder();
            if (detail != null && detail.Count > 0)
            {
                foreach (RuleDetails item in detail)
                {
                    descript.AppendFormat("{0}", item.Name);
                    if (!string.IsNullOrEmpty(item.ContainType))
                    {
                        descript.AppendFormat("[{0}]", item.ContainType.Equals("#")? MultLanguage["ContainCld"]: MultLanguage["OnlyContainCld"]);
                    }
                }
            }
            descript.AppendLine();
            return descript.ToString();
        }
    }
}
