using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Fn.Per.Entities;
using VALRELIO.Auth.Biz.Res.Services;
using VALRELIO.Auth.Biz.Res.Tpl.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Res.Tpl.Services
{
    /// <summary>
    /// Templates of resources, one name once per resource.
    /// </summary>
    public class TemplateService : EntityService<Template>, ITemplateService
    {
        /// <summary>
        /// Updates every template, all or none.
        /// </summary>
        public void BatchUpdateEntity(Template[] templates)
        {
            EntityStore.Atomic(() => Array.ForEach(templates, UpdateEntity));
        }

        public void BatchDeleteEntity(long[] ids)
        {
            BatchDelete(ids);
        }

        /// <summary>
        /// Gives each template of info.RuleIds copies of details in place of its own; false, and
        /// nothing changed, when one of them does not exist.
        /// </summary>
        public bool BatchAccredit(AccreditInfo info, TemplateDetails[] details)
        {
            List<Template> templates = info.RuleIds.Select(GetEntity).ToList();
            if (templates.Any(t => t == null))
            {
                return false;
            }
            foreach (Template t in templates)
            {
                t.TemplateDetails = details.ToList();
                UpdateEntity(t);
            }
            return true;
        }

        /// <summary>
        /// The templates whose resource relates to the module FuncModuleFullCode (with
        /// ContainChild, or to a module under it) and whose name holds Filter, by id.
        /// </summary>
        public IPagedList GetPagedListByPoco(FuncPerCondition condition, int pageIndex, int pageSize, bool needCount)
        {
            string code = condition.FuncModuleFullCode, text = condition.Filter;
            IEnumerable<Template> templates = GetList();
            if (!string.IsNullOrEmpty(code))
            {
                templates = templates.Where(t => t.Resource != null && t.Resource.ResModuleRels.Any(r => condition.HasModule(r.ModuleCode)));
            }
            if (!string.IsNullOrEmpty(text))
            {
                templates = templates.Where(t => t.TemplateName != null && t.TemplateName.Contains(text));
            }
            return new PagedList<Template>(templates, pageSize, pageIndex);
        }

        public long UnForceInsertEntity(Template template)
        {
            return Named(template) == null ? InsertEntity(template) : 0;
        }

        /// <summary>
        /// The replaced template keeps its id, which is returned.
        /// </summary>
        public long ForceInsertEntity(Template template)
        {
            Template old = Named(template);
            template.TemplateId = old == null ? 0 : old.TemplateId;
            SaveChanges(template);
            return template.TemplateId;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the resource does not exist.
        /// </summary>
        public Template GetEmptyEntityByResourceId(long resourceId)
        {
            var resource = ServiceFactory.GetService<IDataResourceService>().GetEntity(resourceId);
            if (resource == null)
            {
                throw new KeyNotFoundException(string.Format("DataResource {0} does not exist", resourceId));
            }
            return new Template { Resource = resource };
        }

        Template Named(Template template)
        {
            Filter f = Filter.Equal("TemplateName", template.TemplateName) & Filter.Equal("Resource", template.Resource);
            return GetEntityList(new Criteria().SetFilter(f)).FirstOrDefault();
        }
    }
}
