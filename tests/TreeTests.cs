/*
 * Tests that the function tree and resource tree actions expand a small seeded hierarchy one level
 * at a time. The constructor seeds a Sales module with an Orders child, an Edit function group,
 * two functions under Orders (New in the group, List outside it) and an Order data resource linked
 * to Orders. Two tests walk down from the root, passing each returned node back into GetNodes; the
 * third looks nodes up by full code.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Action.AuthCenter;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class TreeTests : StoreTest
    {
        long group;

        public TreeTests()
        {
            var modules = ServiceFactory.GetService<IModuleTreeService>();
            modules.InsertEntity(new ModuleTree { Name = "Sales", FullCode = "S" });
            modules.InsertEntity(new ModuleTree { Name = "Orders", FullCode = "S.O" });
            // The group id is kept so a test can check that the group node carries it as its id.
            group = ServiceFactory.GetService<IFnGroupService>().InsertEntity(new FnGroup { Name = "Edit", Code = "S.O" });
            var fns = ServiceFactory.GetService<IFunctionsService>();
            fns.InsertEntity(new Functions { FullCode = "S.O.New", DisplayName = "New", ModuleCode = "S.O", FnGroup = new FnGroup { Id = group } });
            fns.InsertEntity(new Functions { FullCode = "S.O.List", DisplayName = "List", ModuleCode = "S.O" });
            ServiceFactory.GetService<IDataResourceService>().InsertEntity(new DataResource { Name = "Order", FullCode = "S.O.Order", ResModuleRels = new List<ResModuleRel> { new ResModuleRel { ModuleCode = "S.O" } } });
        }

        /// <summary>
        /// Joining with commas lets a whole level be compared as one string, so order matters too.
        /// </summary>
        static string Names<T>(IEnumerable<T> items, System.Func<T, string> name)
        {
            return string.Join(",", items.Select(name));
        }

        [Fact]
        public void FnTreeOpensLevelByLevelAsContainTypeAsks()
        {
            var tree = new FnTreeAction();
            // The second argument picks what a module contains: these asserts show 3 gives groups
            // plus ungrouped functions, 1 gives every function flat, 2 gives groups only as
            // leaves, and 0 gives nothing.
            var root = tree.GetNodes(null, 3);
            Assert.Equal("Sales", Names(root, n => n.name));
            Assert.True(root[0].type == 8 && !root[0].leaf && root[0].checkable);
            var orders = tree.GetNodes(root[0], 3).Single();
            var level = tree.GetNodes(orders, 3);
            // The group node has type 2, is not a leaf and carries its Code S.O as FullCode, while
            // List is a type 1 leaf.
            Assert.Equal("Edit:2:False:S.O,List:1:True:S.O.List", Names(level, n => n.name + ":" + n.type + ":" + n.leaf + ":" + n.FullCode));
            Assert.Equal(group, level[0].id);
            Assert.Equal("New", Names(tree.GetNodes(level[0], 3), n => n.name));
            Assert.Equal("New,List", Names(tree.GetNodes(orders, 1), n => n.name));
            Assert.Equal("Edit:True", Names(tree.GetNodes(orders, 2), n => n.name + ":" + n.leaf));
            Assert.Empty(tree.GetNodes(orders, 0));
            Assert.Empty(tree.GetNodes(level[1], 3));
        }

        [Fact]
        public void QueryByFullCodeGivesModuleElseFunctions()
        {
            var tree = new FnTreeAction();
            // A module code yields the module node with type 8, a function code yields that
            // function, and an unknown code yields nothing.
            Assert.Equal("Orders:8", Names(tree.QueryByFullCode("S.O", 3), n => n.name + ":" + n.type));
            Assert.Equal("List:1", Names(tree.QueryByFullCode("S.O.List", 3), n => n.name + ":" + n.type));
            Assert.Empty(tree.QueryByFullCode("X", 3));
        }

        [Fact]
        public void ResTreeShowsModulesThenRelatedResources()
        {
            var tree = new ResTreeAction();
            // The resource tree is given 0 here, yet a resource still appears under Orders.
            var root = tree.GetNodes(null, 0);
            Assert.Equal("Sales:False", Names(root, n => n.name + ":" + n.leaf));
            var orders = tree.GetNodes(root[0], 0).Single();
            var level = tree.GetNodes(orders, 0);
            Assert.Equal("Order:True:S.O.Order", Names(level, n => n.name + ":" + n.leaf + ":" + n.FullCode));
            Assert.Empty(tree.GetNodes(level[0], 0));
        }
    }
}
