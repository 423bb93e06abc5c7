using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Res.Entities;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Res.Tpl.Entities
{
    /// <summary>
    /// A named choice of instances (TemplateDetails) or a value range (TemplateRuleData) on a
    /// resource, to grant again; names are unique per resource.
    /// </summary>
    public class Template : AbstractEntity
    {
        public Template()
        {
            TemplateDetails = new List<TemplateDetails>();
        }

        [Key]
        public long TemplateId { get; set; }
        public string TemplateName { get; set; }
        public DataResource Resource { get; set; }
        public string TemplateRuleData { get; set; }
        public List<TemplateDetails> TemplateDetails { get; set; }
    }

    public class TemplateDetails : RuleDetails
    {
    }
}
