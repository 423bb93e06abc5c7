/*
 * Tests RegServiceAction, which registers FunctionInfo batches together with their resources and
 * groups. Info builds one function whose data item and group both derive from the module and name
 * it is given. The tests check three things. Registering the same codes again updates rows in
 * place. A batch with a bad item stores nothing. The generated SQL script puts one block per info
 * and the sequence update last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Action.Service;
using VALRELIO.Auth.Adapter.Auth;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Auth.Biz.Fn.Services;
using VALRELIO.Runtime.Biz.Service;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class RegServiceTests : StoreTest
    {
        readonly RegServiceAction action = new RegServiceAction();
        readonly AuthFunctionAction fns = new AuthFunctionAction();

        static FunctionInfo Info(string module, string name, string code = "Res")
        {
            var item = new DataItemInfo { Name = name, FullCode = code, SerializeStr = name, ModuleCodes = new List<string> { module } };
            var group = new FnGroupInfo { Code = module, Name = "G", DataItem = new DataItemInfo { Id = 1 } };
            return new FunctionInfo { FullCode = module + ".Fn", DisplayName = name, ModuleCode = module, Label = new Label(), DataItem = item, FnGroup = group };
        }

        [Fact]
        public void RegisteringAgainUpdatesAndAddsNothing()
        {
            action.RegFunction(new[] { Info("Sales", "Sell", "Sales.Res"), Info("Stock", "Move", "#Stock") });
            // The same codes sent again only update the rows. That leaves two functions, one Sales
            // group and a new display name.
            action.RegFunction(new[] { Info("Sales", "Sell more", "Sales.Res"), Info("Stock", "Move", "#Stock") });
            var sell = fns.GetDetail(1);
            Assert.Equal(new object[] { "Sell more", true, "Sales", "#BoolAdapter", "Sell more", "Sell more", true }, new object[] { sell.DisplayName, sell.IsBuildin, sell.FnGroup.Code, sell.FnGroup.Resource.AdapterType, sell.Resource.Name, sell.Resource.Descript, sell.Resource.IsBuildin });
            Assert.Equal(new[] { "Sales" }, sell.Resource.ResModuleRels.Select(r => r.ModuleCode));
            // The "#Stock" resource ends up with no module relation, while "Sales.Res" keeps its
            // Sales one.
            Assert.Empty(fns.GetDetail(2).Resource.ResModuleRels);
            Assert.Equal(new[] { "Sales.Res" }, new ResourceAction().Query("Res", 0, 1).data.Select(i => i.FullCode));
            Assert.Equal(2, fns.GetPageList(null, null, 0, 1, true, null, 0).Total);
            Assert.Single(new FnGroupAction().GetEntityList("Sales"));
        }

        [Fact]
        public void OneFailingItemStoresNothing()
        {
            var sell = (Functions)Info("Sales", "Sell").GetRuntimeEntity(typeof(Functions).Assembly);
            Assert.Throws<NullReferenceException>(() => ServiceFactory.GetService<IFunctionsService>().BatchRegFunction(new[] { sell, new Functions() }));
            Assert.Empty(new FnGroupAction().GetEntityList("Sales"));
            Assert.Empty(new ResourceAction().QueryByFullCodes(new[] { "Res" }));
            Assert.Equal(0, fns.GetPageList(null, null, 0, 1, true, null, 0).Total);
        }

        [Fact]
        public void ScriptHasOneBlockPerInfoAndTheSequenceLast()
        {
            // The info blocks keep input order and the sequence update comes after them.
            string s = action.GetRegFunctionScript(new[] { Info("Sales", "O'Neil"), Info("Stock", "Move") }).ToString();
            int sales = s.IndexOf("N'Sales.Fn'"), stock = s.IndexOf("N'Stock.Fn'");
            Assert.True(0 < sales && sales < stock && stock < s.IndexOf("UPDATE VALRELIO_SEQUENCE"));
            // A quote in a name is doubled inside the N'' literal.
            Assert.Contains("N'O''Neil'", s);
            // The text between DECLARE and the first "SET @" holds the variable list, and every
            // @name entry in it is declared with NUMBER(.
            string declare = s.Substring(s.IndexOf("DECLARE"), s.IndexOf("SET @") - s.IndexOf("DECLARE"));
            Assert.All(Regex.Matches(declare, @"@\w+[^,]*").Cast<Match>(), m => Assert.Contains(" NUMBER(", m.Value));
        }
    }
}
