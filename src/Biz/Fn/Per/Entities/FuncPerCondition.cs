namespace VALRELIO.Auth.Biz.Fn.Per.Entities
{
    /// <summary>
    /// A rule query: the module (with its children when ContainChild) and a text to find.
    /// </summary>
    public class FuncPerCondition
    {
        public string FuncModuleFullCode { get; set; }
        public bool ContainChild { get; set; }
        public string Filter { get; set; }
    }
}
