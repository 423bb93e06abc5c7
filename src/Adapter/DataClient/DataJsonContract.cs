namespace VALRELIO.Auth.Adapter.DataClient
{
    public enum DataRelationType
    {
        child,
        parent
    }

    /// <summary>
    /// The Descript of a DataClientAdapter resource: the entity type whose rows it reads, flat
    /// (child) or as a tree by the property ParentField.
    /// </summary>
    public class DataJsonContract
    {
        public string TypeName { get; set; }
        public DataRelationType RelationType { get; set; }
        public string ParentField { get; set; }
    }
}
