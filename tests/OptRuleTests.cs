using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Action.AuthCenter;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Biz.BizException;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Services;
using VALRELIO.Auth.Biz.FnRes.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    /// <summary>
    /// Units 1 Head, 2 Sales (in 1), 3 Ann (user in 2), 4 Managers (role group), 5 Boss (role in 4);
    /// function i on resource i + 6, after the built-in ones (entity, org, number), group 1 on 7.
    /// </summary>
    public class OptRuleTests : StoreTest
    {
        /// <summary>
        /// Tests FuncPermissionInfoAction, which keeps operation rules that tie org objects to
        /// functions or function groups. The constructor seeds modules, org units, three resources
        /// each with one function, and one group on the same resource as F1. Reg turns unit numbers
        /// and signed operation ids into parameters and returns the ids of newly made rules. Page
        /// flattens a listed page into "|"-joined strings so whole rows can be compared. The tests
        /// cover creating rules once, filtering lists, suspend, audit and delete, grants of detail
        /// and value ranges, and rule descriptions.
        /// </summary>
        readonly FuncPermissionInfoAction action = new FuncPermissionInfoAction();
        /// <summary>
        /// Kinds[u - 1] is the UnitType of unit u and is reused as its OguType in Reg, so unit 3
        /// (Ann) has kind 2.
        /// </summary>
        static readonly int[] Kinds = { 1, 1, 2, 8, 4 };
        /// <summary>
        /// Org is built from Mods by swapping the type name, which gives the OrgUnit descriptor.
        /// </summary>
        static readonly string Mods = "{\"TypeName\":\"" + typeof(ModuleTree).FullName + "\"}", Org = Mods.Replace("Services.Common.Entities.ModuleTree", "Org.Entities.OrgUnit");

        public OptRuleTests()
        {
            var modules = ServiceFactory.GetService<IModuleTreeService>();
            modules.InsertEntity(new ModuleTree { FullCode = "Sales", Name = "S" });
            modules.InsertEntity(new ModuleTree { FullCode = "Sales.Orders", Name = "O" });
            int i = 0;
            foreach (string u in "Head Sales Ann Managers Boss".Split())
            {
                // The inline array gives each unit's ParentID: Sales under 1, Ann under 2, Boss
                // under 4, and Head and Managers with 0.
                ServiceFactory.GetService<IDeptService>().InsertEntity(new OrgUnit { Name = u, UnitType = Kinds[i], ParentID = new[] { 0, 1, 2, 0, 4 }[i++] });
            }
            i = 0;
            foreach (string a in "EntityAdapter OrgAdapter #NumAdapter".Split())
            {
                // The OrgAdapter resource takes full code "#Org.OrgUnit" and the Org descriptor.
                // The other two, #NumAdapter included, take the module descriptor.
                long res = new ResourceAction().RegResource(new DataResource { FullCode = a.Replace("OrgAdapter", "#Org.OrgUnit"), AdapterType = a, Descript = a == "OrgAdapter" ? Org : Mods });
                // DisplayName is evaluated first and increments i, so F1 lands in module
                // Sales.Orders and F2 and F3 in Sales.
                new AuthFunctionAction().RegFunc(new Functions { DisplayName = "F" + ++i, ModuleCode = i == 1 ? "Sales.Orders" : "Sales", Resource = new DataResource { ResourceId = res } });
            }
            new FnGroupAction().InsertEntity(new FnGroup { Name = "Desk", Code = "Sales.Orders", Resource = new DataResource { ResourceId = 7 } });
        }

        long[] Reg(long[] fns, params long[] units)
        {
            // A negative id means OptType 2 (a group) with the absolute id, and a positive id
            // means OptType 1 (a function). For example {1, -1} means function 1 and group 1.
            return action.RegOptRule(units.Select(u => new OguParams { ObjID = u, ObjType = (OguType)Kinds[u - 1] }).ToList(), fns.Select(f => new OptParam { ID = Math.Abs(f), Type = (OptType)(f < 0 ? 2 : 1) }).ToList(), false, false, true).RuleIds;
        }

        IEnumerable<string> Page(string code, bool child, string text)
        {
            // Each row becomes RuleId|OptName|OguName|OguFullName|ModuleName|ResId.
            return action.GetPageListByPoco(new FuncPerCondition { FuncModuleFullCode = code, ContainChild = child, Filter = text }, 0, 1, true).Entities.Select(r => string.Join("|", r.RuleId, r.OptName, r.OguName, r.OguFullName, r.ModuleName, r.ResId));
        }

        [Fact]
        public void RulesAreMadeOnceListedByNameAndChanged()
        {
            // Two operations times two units give rules 1 to 4. Repeating the same request makes
            // none.
            Assert.Equal(new long[] { 1, 2, 3, 4 }, Reg(new long[] { 1, -1 }, 3, 2));
            Assert.Empty(Reg(new long[] { 1, -1 }, 3, 2));
            // Function 9 does not exist, so the call throws. The next call still starts at rule 5,
            // so the failed call left no rule behind.
            Assert.Throws<AuthBizException>(() => Reg(new long[] { 2, 9 }, 5));
            Assert.Equal(new long[] { 5, 6 }, Reg(new long[] { 2 }, 5, 4));

            // Rows come per unit and then function before group. OguFullName is the path of the
            // unit's ancestors, empty for the root Managers, and ModuleName is the module's Name
            // (S or O).
            Assert.Equal(new[] { "1|F1|Ann|Head/Sales|O|7", "2|Desk|Ann|Head/Sales|O|7", "3|F1|Sales|Head/Sales|O|7", "4|Desk|Sales|Head/Sales|O|7", "5|F2|Boss|Managers|S|8", "6|F2|Managers||S|8" }, Page(null, false, null));
            // "Sales" alone matches the two F2 rules and with children matches all six. The filter
            // "Desk" matches the two group rules, and Sales.Orders with "Ann" matches Ann's two
            // rules. An empty filter acts like null.
            Assert.Equal(new[] { 2, 6, 2, 2 }, new[] { Page("Sales", false, ""), Page("Sales", true, null), Page(null, false, "Desk"), Page("Sales.Orders", false, "Ann") }.Select(p => p.Count()));

            // Rules 1 to 3 all sit on resource 7, while rule 5 sits on resource 8.
            Assert.True(action.IsFromSameResource(new long[] { 1, 2, 3 }).IsSameRes);
            Assert.False(action.IsFromSameResource(new long[] { 1, 5 }).IsSameRes);
            // Missing id 9 is ignored in both calls: one rule is suspended and only rule 2 is
            // reported as audited.
            Assert.Equal(1, action.BatchSuspendRule(new long[] { 1, 9 }, true));
            Assert.Equal(new long[] { 2 }, action.AuditPermit(new long[] { 2, 9 }));
            var rule = action.GetDetailInfo(2).Rule;
            Assert.True(action.GetDetailInfo(1).Rule.Suspend && rule.IsAudited && !rule.Suspend);
            // Four of the five ids exist and are deleted, which leaves rules 5 and 6.
            Assert.Equal(4, action.BatchDelRule(new long[] { 1, 2, 3, 4, 9 }));
            Assert.Equal(2, Page(null, false, null).Count());
        }

        [Fact]
        public void GrantsDetailInfoAndDescriptionsFollowTheResource()
        {
            Reg(new long[] { 1 }, 3);
            var details = new[] { new OptRuleDetail { ObjID = "1", Name = "A", ContainType = "#" }, new OptRuleDetail { ObjID = "2", Name = "B", ContainType = "+" } };
            // RegAndAccredit makes rule 2 (F2 for Ann) and grants it only detail B. Its visible
            // metadata therefore resolves ObjID "2" to org unit 2, Sales.
            Assert.Equal(new long[] { 2 }, action.RegAndAccredit(new List<OguParams> { new OguParams { ObjID = 3, ObjType = OguType.User } }, new List<OptParam> { new OptParam { ID = 2, Type = OptType.Funcs } }, details.Skip(1).ToArray(), false, false, false));
            Assert.Equal(new[] { "Sales" }, action.GetMetaDataInfo("OrgAdapter", Org, 2).VisibleMetadata.Select(e => e.Name));
            // F3 sits on the #NumAdapter resource, so rules 3 and 4 take value ranges rather than
            // instance details.
            Reg(new long[] { 3 }, 3, 2);

            Assert.True(action.SingleAccredit(new AccreditInfo { Adapter = new AdapterInfo { Type = "EntityAdapter", Descript = Mods }, RuleIds = new long[] { 1 } }, details));
            var d = action.GetDetailInfo(1);
            Assert.True(d.KeyFied == d.Rule.KeyName && d.KeyFied.EndsWith("ModuleTree.ID") && d.PageAble);
            // After both details are granted to rule 1, module rows 1 and 2 show by their Names S
            // and O.
            Assert.Equal(new[] { "S", "O" }, action.GetMetaDataInfo("EntityAdapter", Mods, 1).VisibleMetadata.Select(e => e.Name));
            Assert.True(action.BatchAccredit(new AccreditInfo { Adapter = new AdapterInfo { Type = "OrgAdapter", Descript = Org }, RuleIds = new long[] { 2 } }, details));
            d = action.GetDetailInfo(2);
            // On the org rule, the key field is the type name itself and not a key property path.
            Assert.True(d.TreeAble && d.IsScriptFnAble && d.Rule.TypeName == d.KeyFied && d.KeyFied.EndsWith("OrgUnit"));

            // Rule 3 stores the range 5 to 9. Rule 4 is marked all with null data, so its key
            // field is null and its description reads "Unlimited".
            action.BatchValueAccredit(new long[] { 3 }, "{\"EnableBegin\":true,\"BeginVal\":5,\"EnableEnd\":true,\"EndVal\":9}", "x", false, false, true, false, 1);
            action.BatchValueAccredit(new long[] { 4 }, null, "x", true, false, true, false, 1);
            d = action.GetDetailInfo(4);
            Assert.True(d.Rule.IsAll && d.Rule.IsSetResRange && d.Rule.RuleXml == "x" && d.KeyFied == null);
            var text = "A[with children]B[children only]";
            // Containment "#" is written as "[with children]" and "+" as "[children only]". The
            // entity rule's text ends with a newline and the org rule's text does not.
            Assert.Equal(new[] { text + Environment.NewLine, text, "greater than 5 and less than 9", "Unlimited" }, new long[] { 1, 2, 3, 4 }.Select(new MetaDataAction().GetOptRuleDescriptInfo));

            ServiceFactory.GetService<IOptRuleService>().InsertEntity(new OptRule());
            // An OptRule inserted with no fields set becomes rule 5, and reading its detail throws
            // with the INVALID_PARAMS code.
            Assert.Equal(AuthBizException.INVALID_PARAMS, Assert.Throws<AuthBizException>(() => action.GetDetailInfo(5)).Code);
        }
    }
}
