/*
 * Tests the registration actions for functions, function groups and resources. Fn and Res register
 * rows with the few fields a test needs. Page and Ids turn a pager into id arrays in row order.
 * Rows a test adds come after the built-in resources that StoreTest seeds again. Probe exposes
 * ActionBase's protected service lookup.
 */
using System.Linq;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class RegCenterTests : StoreTest
    {
        readonly AuthFunctionAction fns = new AuthFunctionAction();
        readonly ResourceAction res = new ResourceAction();

        // The display name is the code in capitals, so a condition can match either alone.
        long Fn(string code, long resource)
        {
            return fns.RegFunc(new Functions { FullCode = code, DisplayName = code.ToUpper(), Resource = new DataResource { ResourceId = resource } });
        }

        long[] Page(string condition, string id, int type)
        {
            return fns.GetPageList(null, condition, 0, 1, true, id, type).Rows.Cast<Functions>().Select(f => f.FunctionId).ToArray();
        }

        long Res(string name, string code, string adapterName = null)
        {
            return res.RegResource(new DataResource { Name = name, FullCode = code, AdapterName = adapterName });
        }

        static long[] Ids(IWebUIPager pager)
        {
            return pager.Rows.Cast<DataResource>().Select(r => r.ResourceId).ToArray();
        }

        [Fact]
        public void FunctionsAreRegisteredModifiedAndRemoved()
        {
            long r = Res("Orders", "Sales.Orders");
            // Function c points at resource 1, which is one of the built-in rows.
            long a = Fn("Sales.Create", r), b = Fn("Sales.Delete", r), c = Fn("SalesX.Print", 1);
            fns.ModifyFunction(new Functions { FunctionId = b, FullCode = "Sales.Delete", DisplayName = "Remove", Resource = new DataResource { ResourceId = r } });
            Assert.Equal("Remove", fns.GetDetail(b).DisplayName);
            Assert.True(fns.IsFromSameResource(new[] { a, b }));
            Assert.False(fns.IsFromSameResource(new[] { a, c }));
            // The code "Sales" matches Sales.Create and Sales.Delete but not SalesX.Print, so
            // matching stops at the dot and is not a bare text prefix.
            Assert.Equal(new[] { a, b }, fns.QueryByFullCodes(new[] { "Sales" }).Select(i => i.id));
            // Id 99 does not exist, so only two removals are counted.
            Assert.Equal(2, fns.BatchRemoveFunction(new[] { a, b, 99 }));
        }

        [Fact]
        public void GroupsTakeAndReleaseFunctions()
        {
            var groups = new FnGroupAction();
            long g1 = groups.InsertEntity(new FnGroup { Code = "Sales", Name = "Orders" });
            var g2 = new FnGroup { Code = "Sales", Name = "Reports" };
            // SaveChanges fills in g2.Id, which the next lines read.
            groups.SaveChanges(g2);
            // Once g1's code changes to Stock, only g2 stays listed under Sales.
            groups.UpdateEntity(new FnGroup { Id = g1, Code = "Stock", Name = "Stock" });
            Assert.Equal(new[] { g2.Id }, groups.GetEntityList("Sales").Select(g => g.Id));

            long a = Fn("Sales.A", 1), b = Fn("Sales.B", 1);
            fns.BatchUpdateGroupName(new[] { a, b }, g2.Id);
            Assert.Equal(new[] { a, b }, Page(null, g2.Id.ToString(), 2));
            // Removing a group deletes the group and clears FnGroup on the functions it held. Id
            // 99 is ignored.
            fns.BatchRemoveGroup(new[] { g2.Id, 99 });
            Assert.Null(groups.GetEntity(g2.Id));
            Assert.Null(fns.GetDetail(a).FnGroup);
            Assert.Equal(1, groups.DeleteEntity(g1));
        }

        [Fact]
        public void PageListFollowsTheTreeNodeAndCondition()
        {
            // The id InsertEntity returns is used as the tree node id given to Page.
            string sales = ServiceFactory.GetService<IModuleTreeService>().InsertEntity(new ModuleTree { FullCode = "Sales" }).ToString();
            long a = Fn("Sales.Order", 1), b = Fn("SalesX.Print", 1), c = Fn("Sales.Report", 1);
            // Under node Sales, SalesX.Print is left out. "REPORT" matches the capitalised display
            // name and "Order" matches the code.
            Assert.Equal(new[] { a, c }, Page("", sales, 8));
            Assert.Equal(new[] { c }, Page("REPORT", sales, 8));
            Assert.Equal(new[] { a }, Page("Order", sales, 8));
            // An unknown node id gives no rows, while an empty id gives every function.
            Assert.Empty(Page(null, "99", 8));
            Assert.Equal(new[] { a, b, c }, Page(null, "", 8));
        }

        [Fact]
        public void BuiltInResourcesStayAndPageByFilters()
        {
            // Both reads with id 0 return the built-in row whose ResourceId is 1 and whose adapter
            // is #BoolAdapter.
            Assert.Equal("#BoolAdapter", res.GetDetail(0).AdapterType);
            Assert.Equal(1, res.GetEntity(0).ResourceId);
            // The code filter "#Org" finds three built-in org resources, and each describes the
            // OrgUnit type.
            var org = res.GetPageList(null, 0, 1, true, true, "#Org").Rows.Cast<DataResource>();
            Assert.Equal(new[] { "#Org.Dept", "#Org.DeptUser", "#Org.OrgUnit" }, org.Select(r => r.FullCode));
            Assert.All(org, r => Assert.True(r.IsBuildin && r.AdapterType == "OrgAdapter" && r.Descript.Contains("VALRELIO.Org.Entities.OrgUnit")));

            long a = Res("Orders", "Sales.Orders", "Entity"), b = Res("Lines", "Sales.Orders.Lines"), c = Res("Items", "Stock.Items");
            res.ModifyResource(new DataResource { ResourceId = c, Name = "Stock items" });
            Assert.Equal("Stock items", res.GetEntity(c).Name);
            // With the fifth argument false, only the three added resources come back.
            Assert.Equal(new[] { a, b, c }, Ids(res.GetPageList("", 0, 1, true, false, null)));
            // "it" matches a through its adapter name "Entity" and c through its name "Stock
            // items".
            Assert.Equal(new[] { a, c }, Ids(res.GetPageList("it", 0, 1, true, false, null)));
            // The code filter "Sales" keeps Sales.Orders and Sales.Orders.Lines but not
            // Stock.Items.
            Assert.Equal(new[] { a, b }, Ids(res.GetPageList(null, 0, 1, true, false, "Sales")));
            // The id list narrows the code match to b. With no id list, "Orders" matches only a
            // even though b's code contains it.
            Assert.Equal(new[] { b }, res.GetPageListFilterByID(null, 0, 1, true, false, "Sales", new[] { b, c }).Entities.Select(r => r.ResourceId));
            Assert.Equal(new[] { a }, res.GetPageListFilterByID("Orders", 0, 1, true, false, null, null).Entities.Select(r => r.ResourceId));
            Assert.Equal(1, res.BatchRemoveResource(new[] { c, 99 }));
        }

        [Fact]
        public void ResourcesAreLookedUp()
        {
            long a = Res("Orders", "Sales.Orders"), b = Res("Sales lines", "SalesX.Lines");
            // Query matches a by its code and b by its name "Sales lines".
            Assert.Equal(new[] { a, b }, res.Query("Sales", 0, 1).data.Select(i => i.id));
            // "#Org" yields built-ins 4 to 6 and "Sales" yields a, but not SalesX.Lines; "#Bool"
            // adds nothing.
            Assert.Equal(new[] { 4, 5, 6, a }, res.QueryByFullCodes(new[] { "Sales", "#Org", "#Bool" }).Select(i => i.id));
            Assert.Equal(new[] { "EntityAdapter", "DataClientAdapter" }, res.GetAdapterConfigInfo().Select(i => i.AdapterID));
            // The full adapter list holds six entries, against two from GetAdapterConfigInfo.
            Assert.Equal(6, res.GetAllAdapterConfigInfo(true).Length);
            Assert.Equal(3, res.GetDataSourceList().Count);
        }

        /// <summary>
        /// Subclassing ActionBase lets the test call its protected GetService.
        /// </summary>
        class Probe : Action.ActionBase
        {
            public T Get<T>() where T : IStronglyTypedService
            {
                return GetService<T>();
            }
        }

        [Fact]
        public void ActionsGetEachServiceTheyAskFor()
        {
            var probe = new Probe();
            Assert.NotNull(probe.Get<IModuleTreeService>());
            Assert.NotNull(probe.Get<Biz.Fn.Services.IFunctionsService>());
        }
    }
}
