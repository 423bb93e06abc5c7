/*
 * Registers permission items in one of two ways: directly through IFunctionsService, or as a SQL
 * script that writes the group, resource, module-relation and function rows. RegFunction converts
 * each FunctionInfo to a Functions entity, attaches resource-module relations, and then saves them
 * all in one batch call. GetRegFunctionScript writes a header that declares the shared SQL
 * variables. It then appends one GetFunctionScript block per item and ends with statements that
 * advance the sequence table by the counted inserts. String values placed into the SQL pass
 * through EscapeSql, which doubles single quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;



using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Adapters.Internal;
using VALRELIO.Auth.Adapter.Auth;
using System.Web;
using VALRELIO.Runtime.WebUI.Controllers;




namespace VALRELIO.Auth.Action.Service
{
    /// <summary>
    /// 权限注册功能模块action
    /// </summary>
    public class RegServiceAction : PageUIController
    {
        public void RegFunction(FunctionInfo[] infos)
        {
            try
            {
                // Nothing is saved until the single BatchRegFunction call after the loop. If
                // converting any item throws, that call is never reached and none of the batch is
                // registered.
                IFunctionsService fnService = ServiceFactory.GetService<IFunctionsService>();
                List<Functions> fnlist = new List<Functions>();
                foreach (FunctionInfo info in infos)
                {
                    // GetRuntimeEntity builds the entity from the assembly that defines Functions;
                    // the entity's Resource collects the relations added below.
                    Functions func = (Functions)info.GetRuntimeEntity(typeof(Functions).Assembly);

                    // If ModuleCodes is null, no relations are added. Otherwise each module code
                    // yields one ResModuleRel, linked both ways: the relation points at the
                    // resource and the resource's list holds the relation. For example, two codes
                    // with a FullCode lacking '#' give two relations.
                    if (info.DataItem.ModuleCodes != null)
                    {
                        foreach (string module in info.DataItem.ModuleCodes)
                        {
                            // FullCode不为#####的才判断关系,关系都是一样了
                            if (info.DataItem.FullCode.IndexOf("#") < 0)
                            {
                                ResModuleRel rsm = new ResModuleRel();
                                rsm.ModuleCode = module;
                                rsm.DataResource = func.Resource;
                                func.Resource.ResModuleRels.Add(rsm);
                            }
                        }
                    }
                    fnlist.Add(func);
                }
                fnService.BatchRegFunction(fnlist.ToArray());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public StringBuilder GetRegFunctionScript(FunctionInfo[] infos)
        {
            StringBuilder s = new StringBuilder();

            // The insert counters start at 0, and each per-item block raises one only when it
            // inserts a row. The totals therefore count new rows, not items.
            string sqlScript = "/****** 权限导出权限项生成脚本    Script Date: " + DateTime.Now.ToString() + " ******/ \n" +
                                             " /****** 此脚本仅支持SEQUENCE表和权限表在同一数据库中, 如果不在同一数据库中, 请自行修改脚本 ******/ \n" +
                                             "/****** 此脚本不支持事务, 如有需要, 请自行开启事务 ******/ \n";

            //定义变量
            sqlScript += @"--声明变量,资源、权限项的主键ID 
DECLARE @GROUP_MAX_ID NUMBER(19,0), @RESOURCE_MAX_ID NUMBER(19,0), @LABEL_ID NUMBER(19,0), @FUNCTION_MAX_ID NUMBER(19,0),
@RES_MOD_REL_MAX_ID NUMBER(19,0),
--权限项组、资源、功能的新增数量
@GROUP_INSERT_NUM NUMBER(10), @RESOURCE_INSERT_NUM NUMBER(10), @FUNCTION_INSERT_NUM NUMBER(10),
@RES_MOD_REL_INSERT_NUM NUMBER(10),
--权限项组、资源、功能的当前Sequence的值
@GROUP_CURRENT_VALUE NUMBER(19,0), @RESOURCE_CURRENT_VALUE NUMBER(19,0), @FUNCTION_CURRENT_VALUE NUMBER(19,0);
SET @GROUP_INSERT_NUM = 0;
SET @RESOURCE_INSERT_NUM = 0;
SET @RES_MOD_REL_INSERT_NUM = 0;
SET @FUNCTION_INSERT_NUM = 0;";

            //生成对模块的使用
            sqlScript += @"/****** Object:  Table [dbo].[T_AUTH_MODULE]    Script Date: " + DateTime.Now.ToString() + " ******/ \n";

            // Order matters: this header declares every variable that the per-item blocks and the
            // closing sequence statements assign. A block from GetFunctionScript can only run
            // inside this wrapper.
            s.Append(sqlScript);

            int count = infos.Length;
            for (int i = 0; i < count; i++)
            {
                s.Append(GetFunctionScript(infos[i]));
            }

            //修改sequence表中某个表的当前数据

            string sequenceScript = "/****** Object:  Table [dbo].[VALRELIO_SEQUENCE]    Script Date: " + DateTime.Now.ToString() + " ******/ \n";

            // Each sequence value is read, with NULL taken as 0, and advanced by its insert count.
            // For example, a resource sequence at 100 with three new resources is set to 103.
            sequenceScript += "SELECT @GROUP_CURRENT_VALUE = ISNULL(VALUE, 0) FROM VALRELIO_SEQUENCE WHERE NAME = 'VALRELIO.Auth.Biz.FnGroup.Id';\r\n" +
                                           "UPDATE VALRELIO_SEQUENCE SET VALUE = @GROUP_CURRENT_VALUE + @GROUP_INSERT_NUM WHERE NAME = 'VALRELIO.Auth.Biz.FnGroup.Id';\r\n" +
                                           "SELECT @RESOURCE_CURRENT_VALUE = ISNULL(VALUE, 0) FROM VALRELIO_SEQUENCE WHERE NAME = 'VALRELIO.Auth.Biz.Resource.ResourceId';\r\n" +
                                           "UPDATE VALRELIO_SEQUENCE SET VALUE = @RESOURCE_CURRENT_VALUE + @RESOURCE_INSERT_NUM WHERE NAME = 'VALRELIO.Auth.Biz.Resource.ResourceId';\r\n" +
                                           "SELECT @FUNCTION_CURRENT_VALUE = ISNULL(VALUE, 0) FROM VALRELIO_SEQUENCE WHERE NAME = 'VALRELIO.Auth.Biz.Functions.FunctionId';\r\n" +
                                           "UPDATE VALRELIO_SEQUENCE SET VALUE = @FUNCTION_CURRENT_VALUE + @FUNCTION_INSERT_NUM WHERE NAME = 'VALRELIO.Auth.Biz.Functions.FunctionId';";


            s.Append(sequenceScript);
            return s;
        }

        /// <summary>
        /// 注册一个权限项目，通过SQL的方式，生成权限项的SQL脚本
        /// </summary>
        public StringBuilder GetFunctionScript(FunctionInfo info)
        {

            // Emits three IF EXISTS … ELSE … END blocks in a fixed order: group, resource,
            // function. Each block leaves its *_MAX_ID variable holding either the existing row's
            // id or a new id. The function block reads the @GROUP_MAX_ID and @RESOURCE_MAX_ID set
            // just before it, so the blocks must stay in this order.
            StringBuilder functionSQL = new StringBuilder();

            //生成FnGroup Script
            functionSQL.Append("--------------------生成权限项组脚本------------------------------ \n");
            functionSQL.Append("--/****** Object:  Table [dbo].[T_AUTH_FNGROUP]    Script Date: " + DateTime.Now.ToString() + " ******/-- \n");
            // Existing groups are matched on the item's ModuleCode plus the group name, while a
            // newly inserted group stores FnGroup.Code as its code.
            functionSQL.Append("IF EXISTS (SELECT * FROM T_AUTH_FNGROUP WHERE F_CODE = '" + EscapeSql(info.ModuleCode) + "' and F_NAME='" + EscapeSql(info.FnGroup.Name.ToString()) + "') THEN \n");
            functionSQL.Append("SELECT @GROUP_MAX_ID = F_ID FROM T_AUTH_FNGROUP WHERE F_CODE = '" + EscapeSql(info.ModuleCode) + "' and F_NAME='" + EscapeSql(info.FnGroup.Name.ToString()) + "'; \n");
            functionSQL.Append("UPDATE T_AUTH_FNGROUP SET F_NAME = N'" + EscapeSql(info.FnGroup.Name.ToString()) + "' WHERE F_ID = @GROUP_MAX_ID; \n");
            functionSQL.Append("ELSE \n");
            // A new id is the table's current maximum plus 1; a maximum of 41 gives 42, and an
            // empty table gives 1 through ISNULL.
            functionSQL.Append("SELECT @GROUP_MAX_ID=ISNULL(MAX(F_ID), 0) FROM T_AUTH_FNGROUP; \n");
            functionSQL.Append("SET @GROUP_MAX_ID = @GROUP_MAX_ID + 1; \n");
            functionSQL.Append("INSERT INTO T_AUTH_FNGROUP(F_ID, F_CODE, F_NAME, F_GROUP_TYPE, F_IS_SELECT_ABLE, F_RESOURCE_ID) VALUES (@GROUP_MAX_ID, N'" + EscapeSql(info.FnGroup.Code) + "', N'" + EscapeSql(info.FnGroup.Name.ToString()) + "',1 ,1, '" + EscapeSql(info.FnGroup.DataItem.Id) + "'); \n");
            functionSQL.Append("SET @GROUP_INSERT_NUM = @GROUP_INSERT_NUM+1; \n");
            functionSQL.Append("END; \n");
            //生成DataResource Script

            functionSQL.Append("--------------------生成数据项脚本------------------------------ \n");
            functionSQL.Append("--/****** Object:  Table [dbo].[T_AUTH_RESOURCE]    Script Date: " + DateTime.Now.ToString() + " ******/-- \n");
            // Resources are matched by FullCode; a match only refreshes the name and the
            // description (SerializeStr) and keeps its id.
            functionSQL.Append("IF EXISTS (SELECT * FROM T_AUTH_RESOURCE WHERE F_FULLCODE = '" + EscapeSql(info.DataItem.FullCode) + "') THEN \n");
            functionSQL.Append("SELECT @RESOURCE_MAX_ID = F_RESOURCE_ID FROM T_AUTH_RESOURCE WHERE F_FULLCODE = '" + EscapeSql(info.DataItem.FullCode) + "'; \n");
            functionSQL.Append("UPDATE T_AUTH_RESOURCE SET F_NAME = N'" + EscapeSql(info.DataItem.Name.ToString()) + "',F_DESCRIPT=N'" + EscapeSql(info.DataItem.SerializeStr) + "' WHERE F_RESOURCE_ID = @RESOURCE_MAX_ID; \n");
            functionSQL.Append("ELSE \n");
            functionSQL.Append("SELECT @RESOURCE_MAX_ID=ISNULL(MAX(F_RESOURCE_ID), 0) FROM T_AUTH_RESOURCE; \n");
            functionSQL.Append("SET @RESOURCE_MAX_ID = @RESOURCE_MAX_ID + 1; \n");
            functionSQL.Append("INSERT INTO T_AUTH_RESOURCE(F_RESOURCE_ID, F_NAME, F_ADAPTER_TYPE, F_ADAPTER_NAME, F_DESCRIPT, F_IS_BUILDIN, F_FULLCODE) VALUES (@RESOURCE_MAX_ID, N'" + EscapeSql(info.DataItem.Name.ToString()) + "', N'" + EscapeSql(info.DataItem.AdapterType) + "', N'" + EscapeSql(info.DataItem.AdapterName) + "' ,N'" + EscapeSql(info.DataItem.SerializeStr) + "', 1, '" + EscapeSql(info.DataItem.FullCode) + "'); \n");
            // This relation block sits inside the resource ELSE branch, so a module relation is
            // written only when the resource is newly inserted, using the new @RESOURCE_MAX_ID.
            // The empty THEN skips a pair that already exists.
            functionSQL.AppendFormat(@"
                IF EXISTS(SELECT * FROM T_AUTH_RES_MODULE_REL WHERE F_MODULE_CODE='{0}' AND F_DATARESOURCE_ID = @RESOURCE_MAX_ID)
                THEN
                ELSE
                    SELECT @RES_MOD_REL_MAX_ID = ISNULL(MAX(F_ID),0)
                    FROM T_AUTH_RES_MODULE_REL;
        
                    SET @RES_MOD_REL_MAX_ID = @RES_MOD_REL_MAX_ID+1;

                    INSERT INTO T_AUTH_RES_MODULE_REL(F_ID,F_MODULE_CODE,F_DATARESOURCE_ID) VALUES(@RES_MOD_REL_MAX_ID,'{0}',@RESOURCE_MAX_ID);

                    SET @RES_MOD_REL_INSERT_NUM = @RES_MOD_REL_INSERT_NUM+1;
                END
            ", EscapeSql(info.DataItem.ModuleCode));

            functionSQL.Append("SET @RESOURCE_INSERT_NUM = @RESOURCE_INSERT_NUM+1; \n");
            functionSQL.Append("END; \n");

            //生成权限Script
            functionSQL.Append("--------------------生成权限项脚本------------------------------ \n");
            functionSQL.Append("--/****** Object:  Table [dbo].[T_AUTH_FUNCTIONS]    Script Date: " + DateTime.Now.ToString() + " ******/-- \n");
            // Functions are matched by FullCode; an existing function is repointed to the group
            // and resource ids resolved above for this same item.
            functionSQL.Append("IF EXISTS (SELECT * FROM T_AUTH_FUNCTIONS WHERE F_FULL_CODE = N'" + EscapeSql(info.FullCode) + "') THEN \n");
            functionSQL.Append("SELECT @FUNCTION_MAX_ID = F_FUNCTION_ID FROM T_AUTH_FUNCTIONS WHERE F_FULL_CODE = '" + EscapeSql(info.FullCode) + "'; \n");
            functionSQL.Append("UPDATE T_AUTH_FUNCTIONS SET F_DISPLAY_NAME = N'" + EscapeSql(info.DisplayName.ToString()) + "', F_FULL_CODE = N'" + EscapeSql(info.FullCode) + "', F_LABEL =" + info.Label.LabelId + ", F_RESOURCE_ID =  @RESOURCE_MAX_ID,F_FNGROUP_ID=@GROUP_MAX_ID,F_MODULE_CODE ='" + EscapeSql(info.ModuleCode) + "' WHERE F_FUNCTION_ID = @FUNCTION_MAX_ID; \n");

            functionSQL.Append("ELSE \n");
            functionSQL.Append("SELECT @FUNCTION_MAX_ID=ISNULL(MAX(F_FUNCTION_ID), 0) FROM T_AUTH_FUNCTIONS; \n");
            functionSQL.Append("SET @FUNCTION_MAX_ID = @FUNCTION_MAX_ID + 1; \n");
            functionSQL.Append("INSERT INTO T_AUTH_FUNCTIONS(F_FUNCTION_ID, F_DISPLAY_NAME, F_FULL_CODE, F_IS_BUILDIN, F_LABEL, F_RESOURCE_ID, F_MODULE_CODE,F_FNGROUP_ID) VALUES (@FUNCTION_MAX_ID, N'" + EscapeSql(info.DisplayName.ToString()) + "', N'" + EscapeSql(info.FullCode) + "', 1, '" + EscapeSql(info.Label.LabelId) + "', @RESOURCE_MAX_ID, '" + EscapeSql(info.ModuleCode) + "',@GROUP_MAX_ID); \n");
            functionSQL.Append("SET @FUNCTION_INSERT_NUM = @FUNCTION_INSERT_NUM + 1; \n");
            functionSQL.Append("END; \n");
            return functionSQL;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Null stays null, which string concatenation renders as empty text. Any other value
            // is converted with ToString, and each ' becomes '' so it stays inside the SQL
            // literal.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }


}
