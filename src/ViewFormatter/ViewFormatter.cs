using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Serialization;

namespace VALRELIO.Auth.ViewFormatter
{
    public interface IGTPPropertyInfo
    {
        string Name { get; }
    }

    /// <summary>
    /// The properties of a resource's instances.
    /// </summary>
    public interface IGTPPropertyInfoCollection : IEnumerable<IGTPPropertyInfo>, IJavaScriptConvertAble
    {
        string Name { get; }
    }

    public class VALRELIOEntityPropertyInfo : IGTPPropertyInfo
    {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public bool IsKey { get; set; }
    }

    /// <summary>
    /// The public properties of an entity type (Name is its full name), the key marked.
    /// </summary>
    public class VALRELIOEntityPropertyInfoCollection : List<IGTPPropertyInfo>, IGTPPropertyInfoCollection
    {
        public string Name { get; set; }

        public VALRELIOEntityPropertyInfo KeyProperty
        {
            get { return this.OfType<VALRELIOEntityPropertyInfo>().FirstOrDefault(p => p.IsKey); }
        }

        public List<JavaScriptConverter> GetJavaScriptConverter()
        {
            return new List<JavaScriptConverter> { new Converter() };
        }

        /// <summary>
        /// Writes the collection as its name and its properties.
        /// </summary>
        class Converter : JavaScriptConverter
        {
            public override IEnumerable<Type> SupportedTypes
            {
                get { return new[] { typeof(VALRELIOEntityPropertyInfoCollection) }; }
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                var info = (VALRELIOEntityPropertyInfoCollection)obj;
                return new Dictionary<string, object> { { "Name", info.Name }, { "Properties", info.ToArray() } };
            }

            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// An instance of a resource, or a script function, by key and display name.
    /// </summary>
    public interface IAuthResEntity
    {
        string Key { get; }
        string Name { get; }
    }

    public class AuthResEntity : IAuthResEntity
    {
        public string Key { get; set; }
        public string Name { get; set; }
    }

    public class TreeNodeItem
    {
        public string id { get; set; }
        public string text { get; set; }
        public string type { get; set; }
        public bool leaf { get; set; }
    }

    public class GeneralDataPageInfo
    {
        public int TotalCount { get; set; }
        public int PageCount { get; set; }
        public int PageIndex { get; set; }
        public List<IAuthResEntity> Data { get; set; }
    }

    /// <summary>
    /// The Descript of an entity or org resource: the full name of the entity type.
    /// </summary>
    public class EntityDescript
    {
        public string TypeName { get; set; }
    }
}
