/*
 * Tests TemplateAction, which stores named templates on a resource with a list of granted
 * instances. Res registers a resource under one module, adding a type descriptor when a type is
 * given. Tpl builds a template whose details all use "#" containment. Cdn and Page list template
 * ids by module, children and text. The tests cover paging, duplicate handling on insert and
 * update, detail grants, descriptions in the session culture, and paging of function templates.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VALRELIO.Auth.Action.AuthCenter;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Fn.Tpl.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Auth.Biz.Res.Tpl.Entities;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Common.Context;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class TemplateTests : StoreTest
    {
        readonly TemplateAction act = new TemplateAction();

        static long Res(string adapter, System.Type type = null, string module = "Sales")
        {
            // The descriptor is only set when a type is passed, so value adapters get none.
            return new ResourceAction().RegResource(new DataResource { AdapterType = adapter, Descript = type == null ? null : "{\"TypeName\":\"" + type.FullName + "\"}", ResModuleRels = { new ResModuleRel { ModuleCode = module } } });
        }

        static Template Tpl(string name, long res, params string[] ids)
        {
            // Each id becomes a detail whose Name is the id itself.
            return new Template { TemplateName = name, Resource = new DataResource { ResourceId = res }, TemplateDetails = ids.Select(i => new TemplateDetails { ObjID = i, Name = i, ContainType = "#" }).ToList() };
        }

        static FuncPerCondition Cdn(string code, bool sub = false, string text = null)
        {
            return new FuncPerCondition { FuncModuleFullCode = code, ContainChild = sub, Filter = text };
        }

        IEnumerable<long> Page(FuncPerCondition cdn, int index = 1, int size = 9)
        {
            return act.GetPagedListByPoco(cdn, index, size, true).Entities.Cast<Template>().Select(t => t.TemplateId);
        }

        [Fact]
        public void TemplatesAreListedAndPaged()
        {
            long res = Res("EntityAdapter", typeof(DataResource)), num = Res("#NumAdapter", null, "Sales.Orders");
            long a = act.InsertEntity(Tpl("Al", res)), b = act.InsertEntity(Tpl("Beta", res)), c = act.InsertEntity(Tpl("Gamma", num));
            // The arguments 1 and 2 give a page whose first entry is Beta.
            Assert.Equal(b, ((Template)act.GetListByResourceID(res, 1, 2).Entities[0]).TemplateId);
            Assert.Equal(new[] { a, b }, Page(Cdn("Sales")));
            // Gamma's resource is in Sales.Orders, so it only appears with children included.
            Assert.Equal(new[] { a, b, c }, Page(Cdn("Sales", true)));
            // "Sale" is not a whole module code segment, so it matches nothing.
            Assert.Empty(Page(Cdn("Sale", true)));
            // "mm" appears only in Gamma.
            Assert.Equal(new[] { c }, Page(Cdn(null, false, "mm")));
            Assert.Equal(new[] { b }, Page(Cdn(""), 2, 1));

            Template beta = Tpl("Beta2", res);
            beta.TemplateId = b;
            act.UpdateEntity(beta);
            beta.TemplateName = "Beta3";
            Assert.Throws<KeyNotFoundException>(() => act.BatchUpdateEntity(new[] { beta, Tpl("X", res) }));
            Assert.True(act.IsDitto("Beta2", res));
            // Id 99 is ignored.
            act.BatchDeleteEntity(new[] { a, b, 99 });
            Assert.Equal(new[] { c }, Page(Cdn(null)));
        }

        [Fact]
        public void UnForceRefusesAndForceReplacesADuplicate()
        {
            long res = Res("EntityAdapter", typeof(DataResource));
            long a = act.InsertEntity(Tpl("Al", res, "1"));
            // The same name on the same resource is refused with 0, but the same name on another
            // resource is inserted.
            Assert.Equal(0, act.UnForceInsertEntity(Tpl("Al", res, "2")));
            Assert.Equal(a + 1, act.UnForceInsertEntity(Tpl("Al", Res("#NumAdapter"))));
            // Force replaces the duplicate under its old id, so Al's detail "1" becomes "2". A new
            // name is inserted as a+2.
            Assert.Equal(a, act.ForceInsertEntity(Tpl("Al", res, "2")));
            Assert.Equal(a + 2, act.ForceInsertEntity(Tpl("Beta", res, "3")));
            Assert.Equal("2,3", string.Join(",", act.GetTemplatesByID(res).SelectMany(t => t.TemplateDetails).Select(d => d.ObjID)));
        }

        [Fact]
        public void DetailsFollowTheResourceAndAreReplaced()
        {
            long res = Res("EntityAdapter", typeof(DataResource));
            // For EntityAdapter the key field is the type plus its key property. For OrgAdapter it
            // is the type name alone, and for a value adapter there is none.
            Assert.EndsWith("DataResource.ResourceId", act.GetEmptyEntity(res).KeyFied);
            Assert.Equal(typeof(OrgUnit).FullName, act.GetEmptyEntity(Res("OrgAdapter", typeof(OrgUnit))).KeyFied);
            Assert.Null(act.GetEmptyEntity(Res("#NumAdapter")));
            // An unknown resource id throws.
            Assert.Throws<KeyNotFoundException>(() => act.GetEmptyEntity(99));

            long a = act.InsertEntity(Tpl("A", res, "1", "99")), b = act.InsertEntity(Tpl("B", res));
            // No DataResource has id 99, so only instance "1" is shown.
            Assert.Equal("1", act.GetEntity(a).DataInfo.Single().Key);
            // The grant replaces each template's details, so a drops from two details to one.
            Assert.True(act.BatchAccredit(new AccreditInfo { RuleIds = new[] { a, b } }, new[] { new TemplateDetails { ObjID = "1" } }));
            Assert.Single(act.GetEntity(b).DataInfo);
            Assert.Single(act.GetEntity(a).Rule.TemplateDetails);
            // Unknown 99 makes the call return false, and b keeps the single detail it had.
            Assert.False(act.BatchAccredit(new AccreditInfo { RuleIds = new[] { b, 99 } }, new TemplateDetails[0]));
            Assert.Single(act.GetEntity(b).Rule.TemplateDetails);
        }

        [Fact]
        public void DescriptionShowsRangeOrUnits()
        {
            Template num = Tpl("N", Res("#NumAdapter"));
            // Only the end bound is enabled, so the description names just "less than".
            num.TemplateRuleData = "{\"EnableEnd\":true,\"EndVal\":100}";
            System.Func<long, string> desc = new MetaDataAction().GetTemplateDescriptInfo;
            Assert.Equal("less than 100", desc(act.InsertEntity(num)));
            // The org template is described by its detail name plus "[with children]".
            Assert.Equal("1[with children]", desc(act.InsertEntity(Tpl("O", Res("OrgAdapter", typeof(OrgUnit)), "1"))));

            Template date = Tpl("D", Res("#DateTimeAdapter"));
            // The begin date uses the JSON "\/Date(ms)\/" form. Its description is formatted with
            // the long date pattern "D" of the session language.
            date.TemplateRuleData = "{\"EnableBegin\":true,\"BeginDate\":\"\\/Date(1767268800000)\\/\"}";
            long d = act.InsertEntity(date);
            foreach (int lang in new[] { 2052, 1033 })
            {
                // The session is switched per language, and the next test's StoreTest constructor
                // sets it back.
                DataContextManager.SessionContext = new SessionContext("0", lang, string.Empty);
                Assert.Equal("greater than [" + new System.DateTime(2026, 1, 1).ToString("D", new CultureInfo(lang)) + "]", desc(d));
            }
        }

        [Fact]
        public void FunctionTemplatesArePaged()
        {
            var fn = new FnTemplateAction();
            // b has only a ModuleCode, which leaves a with the only FullCode and Name.
            long a = fn.InsertEntity(new FnTemplate { Name = "Clerk", FullCode = "Sales.Orders.Clerk" }), b = fn.InsertEntity(new FnTemplate { ModuleCode = "Stock" });
            FnTemplate clerk = fn.GetDetail(a);
            clerk.Name = "Head";
            fn.UpdateEntity(clerk);
            System.Func<FuncPerCondition, int, long> page = (cdn, i) => fn.GetPagedEntityList(cdn, i, 1, true).Entities.Single().Id;
            // The lowercase "sales" with children still finds a, whose code is Sales.Orders.Clerk.
            // Page size 1 puts a first and b on page 2.
            Assert.Equal(a, page(Cdn("sales", true), 1));
            Assert.Equal(b, page(Cdn("Stock"), 1));
            Assert.Equal("Head", fn.GetEntity(page(Cdn(null, false, "Hea"), 1)).Name);
            Assert.Equal(b, page(Cdn(null), 2));
            // Deleting a and the unknown 99 leaves b as the first and only template.
            fn.BatchDeleteEntity(new[] { a, 99 });
            Assert.Equal(b, page(Cdn(null), 1));
        }
    }
}
