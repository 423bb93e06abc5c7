/*
 * Tests ResPermissionInfoAction, which keeps resource rules that tie org objects to resources. Res
 * registers a resource under one module. Reg makes rules for dept 1 and user 2 on each resource
 * given. TwoByTwo builds the usual four rules on one value resource and one entity resource. On
 * builds the AccreditInfo for EntityAdapter over module rows. The tests cover no duplicate rules,
 * listing, suspend and delete counts, grants, and detail views.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Action.AuthCenter;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Biz.BizException;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Per.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class ResourceRuleTests : StoreTest
    {
        const string Modules = "{\"TypeName\":\"VALRELIO.Services.Common.Entities.ModuleTree\"}";
        readonly ResPermissionInfoAction action = new ResPermissionInfoAction();

        static long Res(string name, string module, string type, string descript)
        {
            // The full code is module + "." + name, and the resource keeps one module relation.
            return new ResourceAction().RegResource(new DataResource { Name = name, FullCode = module + "." + name, AdapterType = type, Descript = descript, ResModuleRels = { new ResModuleRel { ModuleCode = module } } });
        }

        static AccreditInfo On(params long[] ids)
        {
            return new AccreditInfo { Adapter = new AdapterInfo { Type = "EntityAdapter", Descript = Modules }, RuleIds = ids };
        }

        long[] Reg(params long[] res)
        {
            // Rules come per org object and then per resource: dept 1 takes the first ids and user
            // 2 the next ones.
            return action.RegInfoEntities(new List<OguParams> { new OguParams { ObjID = 1, ObjType = OguType.Dept }, new OguParams { ObjID = 2, ObjType = OguType.User } },
                res.Select(id => new ResParams { ID = id }).ToList(), false, 0, false, false);
        }

        // Rules 1 and 3 on a value resource of Sales, 2 and 4 on an entity resource of Sales.Orders.
        long[] TwoByTwo()
        {
            long[] res = { Res("Amount", "Sales", "#NumAdapter", null), Res("Modules", "Sales.Orders", "EntityAdapter", Modules) };
            Assert.Equal(new long[] { 1, 2, 3, 4 }, Reg(res));
            return res;
        }

        [Fact]
        public void RegisterMakesARulePerOrgObjectAndResourceButNoneTwice()
        {
            long[] res = TwoByTwo();
            ResourceRule rule = action.GetDetailInfo(3).Rule;
            Assert.True(rule.ObjID == 2 && rule.ObjType == OguType.User && rule.Resource.ResourceId == res[0]);
            Assert.Empty(Reg(res));
            // Unknown resource 99 makes the whole call throw.
            Assert.Throws<AuthBizException>(() => Reg(res[0], 99));
        }

        [Fact]
        public void ListPagesByModuleAndText()
        {
            TwoByTwo();
            Reg(Res("Man", "SalesMan", "#BoolAdapter", null));
            System.Func<FuncPerCondition, IEnumerable<long>> page = c => action.GetPageListByPoco(c, 10, 1, true).Rows.Cast<ResourceRule>().Select(r => r.RuleId);
            // "Sales" alone keeps the rules on the Sales resource. With children it adds
            // Sales.Orders, but never "SalesMan", which only shares the text prefix.
            Assert.Equal(new long[] { 1, 3 }, page(new FuncPerCondition { FuncModuleFullCode = "Sales" }));
            Assert.Equal(new long[] { 1, 2, 3, 4 }, page(new FuncPerCondition { FuncModuleFullCode = "Sales", ContainChild = true }));
            // Text "Orders" matches only the rules on the Sales.Orders resource.
            Assert.Equal(new long[] { 2, 4 }, page(new FuncPerCondition { Filter = "Orders" }));
            // Six rules split in pages of four leave two rows on the second page.
            Assert.Equal(2, action.GetPageListByPoco(new FuncPerCondition(), 4, 2, true).Rows.Count);
        }

        [Fact]
        public void SuspendTellsWhetherAnyChangedAndDeleteCounts()
        {
            TwoByTwo();
            Assert.True(action.BatchSuspend(new long[] { 1, 2 }, true));
            // Rules 1 and 2 are already suspended and 9 does not exist, so nothing changes and the
            // call returns false.
            Assert.False(action.BatchSuspend(new long[] { 1, 2, 9 }, true));
            // Only the two existing rules are counted.
            Assert.Equal(2, action.BatchDelete(new long[] { 1, 2, 42 }));
        }

        [Fact]
        public void GrantsReplaceDetailsWithTheKeyNameAndStoreValuesInOrder()
        {
            TwoByTwo();
            action.BatchAccredit(On(2, 4), new[] { new ResRuleDetails(), new ResRuleDetails() });
            // A new grant replaces the two empty details rather than adding to them. KeyName is
            // the module type's full name plus ".ID".
            Assert.True(action.BatchAccredit(On(2, 4), new[] { new ResRuleDetails { ObjID = "2", ContainType = "#" } }));
            ResourceRule rule = action.GetDetailInfo(4).Rule;
            Assert.Equal("#" + typeof(ModuleTree).FullName + ".ID", rule.ResRuleDetails.Single().ContainType + rule.KeyName);

            Assert.True(action.BatchValueAccredit(new long[] { 1, 3 }, "{}", "<r/>", true, false, true, 7));
            rule = action.GetDetailInfo(3).Rule;
            // The values are read back in argument order, and label 7 is stored as a long.
            Assert.Equal(new object[] { "{}", "<r/>", true, false, true, 7L }, new object[] { rule.RuleData, rule.RuleXml, rule.IsAll, rule.IsDefault, rule.Inherit, rule.LabelId });
        }

        [Fact]
        public void DetailShowsValueRuleAloneAndInstancesAsPageOrTree()
        {
            TwoByTwo();
            // Module rows get ids 1 (Sales) and 2 (Stock), so the granted ObjID "2" shows as
            // Stock.
            foreach (string m in new[] { "Sales", "Stock" }) ServiceFactory.GetService<IModuleTreeService>().InsertEntity(new ModuleTree { Name = m });
            ResRuleDetailInfo value = action.GetDetailInfo(1);
            // A #NumAdapter rule has no instance metadata or data to show.
            Assert.True(value.Rule.RuleId == 1 && value.MetaInfo == null && value.DataInfo == null);

            action.BatchAccredit(On(2), new[] { new ResRuleDetails { ObjID = "2" } });
            ResRuleDetailInfo entity = action.GetDetailInfo(2);
            Assert.Equal("Stock", entity.DataInfo.Single().Name);
            Assert.Equal(typeof(ModuleTree).FullName, entity.MetaInfo.Name);
            Assert.True(entity.PageAble);

            const string units = "{\"TypeName\":\"VALRELIO.Org.Entities.OrgUnit\",\"RelationType\":\"";
            // These two resources make rules 5 to 8, and dept 1 holds 5 (Tree) and 6 (Flat). Only
            // the "parent" relation with a ParentField makes a tree.
            Reg(Res("Tree", "Org", "DataClientAdapter", units + "parent\",\"ParentField\":\"ParentID\"}"), Res("Flat", "Org", "DataClientAdapter", units + "child\"}"));
            Assert.True(action.GetDetailInfo(5).TreeAble && !action.GetDetailInfo(6).TreeAble);
        }
    }
}
