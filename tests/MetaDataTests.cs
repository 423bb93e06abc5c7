/*
 * Tests MetaDataAction on a store seeded with three module rows and four org units. Each call
 * takes an adapter name and a JSON descriptor whose TypeName picks the entity type. From these the
 * action answers several questions: whether the pair verifies, how instances are shown (paged or
 * as a tree), and what metadata, pages, selections, roots, children and script functions exist.
 * The ByType methods answer the same questions from the full type name alone. The constructor runs
 * after StoreTest resets the store, so every test reads the same rows.
 */
using System.Linq;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Action.AuthCenter;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class MetaDataTests : StoreTest
    {
        /// <summary>
        /// Descriptor JSON whose TypeName selects the entity type; Org selects the org unit type
        /// the same way.
        /// </summary>
        const string Modules = "{\"TypeName\":\"VALRELIO.Services.Common.Entities.ModuleTree\"}";
        const string Org = "{\"TypeName\":\"VALRELIO.Org.Entities.OrgUnit\"}";
        readonly MetaDataAction action = new MetaDataAction();

        public MetaDataTests()
        {
            var modules = ServiceFactory.GetService<IModuleTreeService>();
            foreach (string code in new[] { "Sales", "Sales.Orders", "Stock" })
            {
                // Name is the last dotted segment, so "Sales.Orders" is stored with Name "Orders".
                modules.InsertEntity(new ModuleTree { FullCode = code, Name = code.Split('.').Last() });
            }
            var org = ServiceFactory.GetService<IDeptService>();
            org.InsertEntity(new OrgUnit { Name = "Head office", UnitType = 1 });
            // ParentID points at ids given in insertion order: Sales dept (2) sits under Head
            // office (1) and Ann (3) under Sales dept. Head office and Managers have no parent and
            // become the two roots.
            org.InsertEntity(new OrgUnit { Name = "Sales dept", UnitType = 1, ParentID = 1 });
            org.InsertEntity(new OrgUnit { Name = "Ann", UnitType = 2, ParentID = 2 });
            org.InsertEntity(new OrgUnit { Name = "Managers", UnitType = 4 });
        }

        [Fact]
        public void AdapterMetadataFollowsTheAdapterType()
        {
            var ctrl = MetaDataAction.GetCtrl("EntityAdapter", Modules);
            // For the module type, EntityAdapter offers paging but no tree, while OrgAdapter over
            // org units offers a tree.
            Assert.True(ctrl.PageFormatAble && !ctrl.TreeFormatAble);
            Assert.True(MetaDataAction.GetCtrl("OrgAdapter", Org).TreeFormatAble);

            var meta = action.GetMetaDataInfo("EntityAdapter", Modules);
            // The metadata name is the full type name, and the key property of the module type is
            // ID.
            Assert.Equal("VALRELIO.Services.Common.Entities.ModuleTree.ID", meta.Name + "." + ((VALRELIOEntityPropertyInfoCollection)meta).KeyProperty.Name);
            var json = new JavaScriptSerializer();
            json.RegisterConverters(meta.GetJavaScriptConverter());
            // With the converter taken from the metadata, the JSON starts with Name and then
            // Properties, whose first entry is the key ID typed Int64.
            Assert.StartsWith("{\"Name\":\"VALRELIO.Services.Common.Entities.ModuleTree\",\"Properties\":[{\"Name\":\"ID\",\"TypeName\":\"Int64\",\"IsKey\":true}", json.Serialize(meta));

            Assert.True(action.Verify("EntityAdapter", Modules));
            // An unknown type name and a descriptor that is not JSON both fail to verify.
            Assert.False(action.Verify("EntityAdapter", "{\"TypeName\":\"No.Such.Type\"}"));
            Assert.False(action.Verify("EntityAdapter", "not json"));
            // A "#" adapter verifies with a null descriptor but has no metadata. An unknown
            // adapter name fails Verify and gets a null control.
            Assert.True(action.Verify("#NumAdapter", null));
            Assert.Null(action.GetMetaDataInfo("#NumAdapter", null));
            Assert.False(action.Verify("NoAdapter", Modules));
            Assert.Null(MetaDataAction.GetCtrl("NoAdapter", Modules));
        }

        [Fact]
        public void InstancesArePagedSelectedOrShownAsATree()
        {
            Assert.Equal(3, action.GetDataList("EntityAdapter", Modules).Count);
            // Of the names Sales, Orders and Stock, only two pass the filter "S". The page asked
            // for holds the second of them, Stock, out of two pages.
            var page = action.GetPagedList("EntityAdapter", Modules, 1, 2, "S");
            Assert.Equal(new[] { 2, 2, 2 }, new[] { page.TotalCount, page.PageCount, page.PageIndex });
            Assert.Equal("Stock", page.Data.Single().Name);

            // "$ids:" followed by a comma list selects instances by key; "$ids" with no list
            // selects nothing.
            Assert.Equal(new[] { "1", "3" }, action.GetSelectedDataList("EntityAdapter", Modules, "$ids:1,3").Select(i => i.Key));
            Assert.Empty(action.GetSelectedDataList("EntityAdapter", Modules, "$ids"));

            var roots = action.GetRootResource("OrgAdapter", Org);
            // Head office is not a leaf because Sales dept sits under it; Managers has no children
            // and is a leaf.
            Assert.Equal(new[] { "Head office:False", "Managers:True" }, roots.Select(n => n.text + ":" + n.leaf));
            // The children of unit "1" of kind "Dept" are just Sales dept.
            Assert.Equal("Sales dept", action.GetChildResources("OrgAdapter", Org, "1", "Dept").Single().text);

            string tree = "{\"TypeName\":\"VALRELIO.Org.Entities.OrgUnit\",\"RelationType\":\"parent\",\"ParentField\":\"ParentID\"}";
            Assert.True(MetaDataAction.GetCtrl("DataClientAdapter", tree).TreeFormatAble);
            Assert.Equal(2, action.GetRootResource("DataClientAdapter", tree).Count);
            Assert.True(MetaDataAction.GetCtrl("DataClientAdapter", "{\"TypeName\":\"VALRELIO.Org.Entities.OrgUnit\"}").PageFormatAble);
        }

        [Fact]
        public void EntityTypesAreReadByName()
        {
            const string unit = "VALRELIO.Org.Entities.OrgUnit";
            Assert.Contains(action.GetMetaDataInfoByType(unit), p => p.Name == "ParentID");
            Assert.Equal("ID", action.GetMetaDataByType(unit).KeyName);
            // The arguments 2, 2 yield a page holding only Stock, the third module row.
            Assert.Equal("Stock", action.GetDataListByType("VALRELIO.Services.Common.Entities.ModuleTree", 2, 2).Data.Single().Name);
            // Every root returned for the module type is a leaf, even though "Sales.Orders" has
            // "Sales" as its code prefix.
            Assert.All(action.GetRootByType("VALRELIO.Services.Common.Entities.ModuleTree"), n => Assert.True(n.leaf));
            // Asking for the "Dept" children of unit 2 by type returns Ann, a unit whose UnitType
            // is 2.
            Assert.Equal("Ann", action.GetChildNodeByType(unit, "2", "Dept").Single().text);
            // The org unit type offers two script functions and the module type none.
            Assert.Equal(2, action.GetEntityScriptFunctions(unit).Count);
            Assert.Empty(action.GetEntityScriptFunctions("VALRELIO.Services.Common.Entities.ModuleTree"));
        }

        [Fact]
        public void OrgScriptFunctionsNeedTheWholeObjectRange()
        {
            Assert.True(action.IsOrgResource("OrgAdapter", Org));
            Assert.False(action.IsOrgResource("EntityAdapter", Modules));
            // Only the org adapter offers the current-user and current-user-dept script functions.
            Assert.Equal(new[] { "$CurrentUser", "$CurrentUserDept" }, action.GetScriptFunctions("OrgAdapter", Org).Select(f => f.Key));
            Assert.Empty(action.GetScriptFunctions("EntityAdapter", Modules));

            ((VALRELIO.Org.UserRelQuery)ServiceFactory.GetService("VALRELIO.Org.UserRelQuery")).InsertEntity(new UserRelQuery { UserId = 3 });
            // Once a UserRelQuery row for user 3 exists and Login(1) succeeds, the org adapter
            // offers no script functions.
            Assert.True(action.Login(1));
            Assert.Empty(action.GetScriptFunctions("OrgAdapter", Org));
        }

        [Fact]
        public void OrgTreeShowsTheKindsAsked()
        {
            // Filtering roots by the Dept kind keeps only Head office; kind 0 returns both roots.
            Assert.Equal(new[] { "Head office" }, action.GetOguRoot((int)OguType.Dept).Select(n => n.text));
            Assert.Equal(2, action.GetOguRoot(0).Count);
            // Ann is returned under unit 2 when users are asked for, and nothing is returned when
            // depts are asked for.
            Assert.Equal("Ann", action.GetOguChild((int)OguType.Dept, 2, OguType.User).Single().text);
            Assert.Empty(action.GetOguChild((int)OguType.Dept, 2, OguType.Dept));
        }
    }
}
