using System.Collections.Generic;
using System.Web.Script.Serialization;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Serialization
{
    /// <summary>
    /// A result that names the converters it is written with.
    /// </summary>
    public interface IJavaScriptConvertAble
    {
        List<JavaScriptConverter> GetJavaScriptConverter();
    }

    public static class JsonSerializer
    {
        /// <summary>
        /// Reads json as an object of obj's type; no text gives obj itself.
        /// </summary>
        public static T ToObject<T>(T obj, string json)
        {
            return string.IsNullOrEmpty(json) ? obj : new JavaScriptSerializer().Deserialize<T>(json);
        }
    }

    /// <summary>
    /// How the instances of a rule's resource are shown: its metadata, the chosen instances,
    /// paged or as a tree, and the script functions it offers.
    /// </summary>
    public class RuleDetailInfo
    {
        public IGTPPropertyInfoCollection MetaInfo { get; set; }
        public List<IAuthResEntity> DataInfo { get; set; }
        public bool PageAble { get; set; }
        public bool TreeAble { get; set; }
        public bool IsScriptFnAble { get; set; }
        public string KeyFied { get; set; }
        public List<AuthResEntity> VariableList { get; set; }
    }
}
