using VALRELIO.Auth.Core.Adapter;

namespace VALRELIO.Auth.Adapters.Internal
{
    /// <summary>
    /// The adapter of value resources (#BoolAdapter, #DateTimeAdapter, #NumAdapter): their rules
    /// hold a value range, not instances.
    /// </summary>
    public class ValueAdapter : IResAdapter
    {
    }
}
