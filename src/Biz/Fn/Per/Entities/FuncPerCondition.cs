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

        /// <summary>
        /// Whether a module code is FuncModuleFullCode or, with ContainChild, lies under it.
        /// </summary>
        public bool HasModule(string code)
        {
            return code == FuncModuleFullCode || ContainChild && code != null && code.StartsWith(FuncModuleFullCode + ".");
        }
    }
}
