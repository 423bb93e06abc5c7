/*
 * Tests of the dispense actions, run against the in-memory store through ServiceFactory. Helpers
 * add org units and modules and sign a user in through a user-relation row and
 * MetaDataAction.Login. Each test then registers DispenseRule rows and checks paging and
 * filtering, the union of a user's rules and passing a range on, and how the range limits function
 * and module queries. Expected keys such as 1 to 4 come from the store's per-type sequence, so
 * each test relies on empty tables at its start.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Action.AuthCenter;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Res.Entities;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class DispenseTests : StoreTest
    {
        /// <summary>
        /// Returns the key that InsertEntity hands back; the tests pass 0 as the parent of a
        /// top-level unit.
        /// </summary>
        static long Unit(string name, long parent)
        {
            return ServiceFactory.GetService<IDeptService>().InsertEntity(new OrgUnit { Name = name, ParentID = parent });
        }

        /// <summary>
        /// Looks up the service by full class name, inserts a fresh relation row for the user and
        /// logs in with that row's key, so each call starts a new session.
        /// </summary>
        static void SignIn(long user)
        {
            var rels = (VALRELIO.Org.UserRelQuery)ServiceFactory.GetService("VALRELIO.Org.UserRelQuery");
            Assert.True(new MetaDataAction().Login(rels.InsertEntity(new UserRelQuery { UserId = user })));
        }

        /// <summary>
        /// Name, FullName and FullCode are all the code; a dotted code such as "Sales.Orders" is a
        /// child of "Sales".
        /// </summary>
        static void Modules(params string[] codes)
        {
            foreach (string c in codes)
            {
                ServiceFactory.GetService<IModuleTreeService>().InsertEntity(new ModuleTree { FullCode = c, Name = c, FullName = c });
            }
        }

        [Fact]
        public void LoginSetsTheSessionUserAndAnUnknownIdChangesNothing()
        {
            // No relation row has key 42, so the login fails and the system user "0" stays signed
            // in.
            Assert.False(new MetaDataAction().Login(42));
            Assert.Equal("0", SessionContext.Current.UserID);
            SignIn(7);
            Assert.Equal("7", SessionContext.Current.UserID);
            string key = SessionContext.Current.Key;
            // A second login for the same user still gives a new session key.
            SignIn(7);
            Assert.NotEqual(key, SessionContext.Current.Key);
        }

        [Fact]
        public void RulesArePagedByModuleAndFilterAndDeleted()
        {
            var action = new DispenseAction();
            long ann = Unit("Ann", 0);
            // These rules take keys 1 to 4 in order; rule 3 covers every module through DisOptAll.
            action.RegDispense(new[]
            {
                new DispenseRule { UserId = ann, ModuleCodes = { "Sales" } },
                new DispenseRule { UserId = 99, ModuleCodes = { "Sales.Orders" } },
                new DispenseRule { UserId = 99, DisOptAll = true },
                new DispenseRule { UserId = 99, ModuleCodes = { "SalesMan" } }
            });
            // The module list of a stored rule survives the round trip through the store.
            Assert.Equal("Sales.Orders", action.GetEntity(2).ModuleCodes.Single());

            System.Func<FuncPerCondition, IEnumerable<long>> page = c => action.GetPageListByPoco(c, 10, 1, true).Rows.Cast<DispenseRule>().Select(r => r.Id);
            // Rule 3 matches any module; rules 2 and 4 are not "Sales" itself.
            Assert.Equal(new long[] { 1, 3 }, page(new FuncPerCondition { FuncModuleFullCode = "Sales" }));
            // ContainChild adds the child "Sales.Orders" but not "SalesMan", which only shares the
            // prefix.
            Assert.Equal(new long[] { 1, 2, 3 }, page(new FuncPerCondition { FuncModuleFullCode = "Sales", ContainChild = true }));
            // "Ann" matches rule 1 through the name of its user's unit; "Man" matches only rule
            // 4's module code.
            Assert.Equal(new long[] { 1 }, page(new FuncPerCondition { Filter = "Ann" }));
            Assert.Equal(new long[] { 4 }, page(new FuncPerCondition { Filter = "Man" }));
            Assert.Equal(4, page(new FuncPerCondition()).Count());

            // The unknown key 50 fails the batch.
            Assert.Throws<KeyNotFoundException>(() => action.RegDispense(new[] { new DispenseRule(), new DispenseRule { Id = 50 } }));
            // The whole batch is expected to be undone: the new rule, which would have taken key
            // 5, is not stored.
            Assert.Null(action.GetEntity(5));

            Assert.False(action.BatchDelete(null));
            Assert.True(action.BatchDelete(new long[] { 1 }));
            // Key 1 is gone after the first delete, so nothing is removed and the result is false.
            Assert.False(action.BatchDelete(new long[] { 1 }));
            Assert.Null(action.GetEntity(1));
        }

        [Fact]
        public void RangeIsTheUnionOfRulesAndIsPassedOn()
        {
            Modules("Sales", "Stock", "Misc");
            // Team is under Dept and Ann is under Team; Bob is at the top.
            long dept = Unit("Dept", 0), team = Unit("Team", dept), ann = Unit("Ann", team), bob = Unit("Bob", 0);
            var action = new DispenseAction();
            OrgUnit[] units = ServiceFactory.GetService<IDeptService>().GetList().ToArray();
            // Before any rule, the system user sees all four units.
            Assert.Equal(4, action.GetCurrentDispenseOrgUnits(units).Length);

            action.RegDispense(new[]
            {
                new DispenseRule { UserId = ann, ModuleCodes = { "Sales" } },
                new DispenseRule { UserId = ann, ModuleCodes = { "Stock" }, OrgUnitIds = { team } },
                new DispenseRule { UserId = bob, ModuleCodes = { "Misc" } }
            });
            SignIn(ann);
            // Ann's unit range is Team and the unit below it, not Dept or Bob.
            Assert.Equal(new[] { team, ann }, action.GetCurrentDispenseOrgUnits(units).Select(o => o.ID));
            // With true, Bob keeps his own Misc rule and gains Ann's Sales and Stock.
            Assert.True(action.SetDispenseRange(new SetDispenseCmdData { UserIds = new[] { bob } }, true));
            SignIn(bob);
            var svc = ServiceFactory.GetService<IDispenseRuleService>();
            Assert.Equal(new[] { "Sales", "Stock", "Misc" }, svc.GetCurrentDispense().OptRangeList.Select(m => m.FullCode));

            SignIn(ann);
            // With false, Bob's rules are replaced by Ann's: Misc goes, and the unit range is just
            // Team.
            Assert.True(action.SetDispenseRange(new SetDispenseCmdData { UserIds = new[] { bob } }, false));
            SignIn(bob);
            DispenseRange range = svc.GetCurrentDispense();
            // Neither of Ann's rules sets an all-flag, so Bob gets none.
            Assert.False(range.DisOptAll || range.DisObjectAll);
            Assert.Equal(new[] { "Sales", "Stock" }, range.OptRangeList.Select(m => m.FullCode));
            Assert.Equal(new[] { team }, range.ObjRangeList.Select(o => o.ID));
        }

        [Fact]
        public void FunctionsAndModulesAreLimitedToTheRange()
        {
            Modules("Sales", "Sales.Orders", "Stock", "SalesMan");
            var fns = new AuthFunctionAction();
            long create = fns.RegFunc(new Functions { FullCode = "Sales.Orders.Create", DisplayName = "Create" });
            fns.RegFunc(new Functions { FullCode = "Stock.Count", DisplayName = "Count" });
            fns.RegFunc(new Functions { FullCode = "SalesMan.Visit", DisplayName = "Visit" });
            System.Func<OptType, IEnumerable<string>> query = ot => fns.Query("", 10, 1, ot).data.Select(i => i.FullCode);
            // The system user sees all three functions and all four modules.
            Assert.Equal(3, query(OptType.Funcs).Count());
            Assert.Equal(4, query(OptType.Module).Count());

            long ann = Unit("Ann", 0);
            new DispenseAction().RegDispense(new[] { new DispenseRule { UserId = ann, ModuleCodes = { "Sales" } } });
            SignIn(ann);
            // With Ann limited to "Sales", only the function under Sales survives; SalesMan.Visit
            // is left out although its code starts with "Sales".
            Assert.Equal(new[] { "Sales.Orders.Create" }, query(OptType.Funcs));
            Assert.Equal(new[] { "Sales", "Sales.Orders" }, query(OptType.Module));
            // Of the three module codes asked for, only Sales lies in Ann's range, which leaves
            // just its one function.
            Assert.Equal(new[] { create }, fns.QueryByFullCodes(new[] { "Sales", "Stock", "SalesMan" }).Select(i => i.id));
            Assert.Equal(new[] { create }, fns.GetReleVantFunctions(new[] { create }, new[] { "Stock", "Sales" }).Select(i => i.id));
        }
    }
}
