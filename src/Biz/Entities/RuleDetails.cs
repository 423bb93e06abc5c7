using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Auth.Biz.Entities
{
    /// <summary>
    /// One chosen instance, by its key; ContainType "#" takes in its children.
    /// </summary>
    public class RuleDetails : AbstractEntity
    {
        public string ObjID { get; set; }
        public string Name { get; set; }
        public string ContainType { get; set; }
    }
}
