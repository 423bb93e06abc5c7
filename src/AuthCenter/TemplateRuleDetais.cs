/*
 * Template rule details that give the JavaScript serializer custom converters: when metadata is
 * present, its converters are returned, and otherwise null. MetaInfo must implement
 * IJavaScriptConvertAble, or the cast throws InvalidCastException.
 */
using System.Collections.Generic;
using VALRELIO.Auth.Biz.Res.Tpl.Entities;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Auth.Serialization;
using System.Web.Script.Serialization;
namespace VALRELIO.Auth.Action.AuthCenter
{
    public class TemplateRuleDetais : RuleDetailInfo, IJavaScriptConvertAble
    {
        public Template Rule
        {
            get;
            set;
        }

        public List<JavaScriptConverter> GetJavaScriptConverter()
        {
            if (MetaInfo != null)
            {
                return ((IJavaScriptConvertAble)MetaInfo).GetJavaScriptConverter();
            }
            else
            {
                return null;
            }
        }
    }
}
