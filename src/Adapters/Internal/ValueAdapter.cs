using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Adapters.Internal
{
    /// <summary>
    /// The adapter of value resources (#BoolAdapter, #DateTimeAdapter, #NumAdapter): their rules
    /// hold a value range, not instances.
    /// </summary>
    public class ValueAdapter : IResAdapter
    {
        public bool Verify(string descript)
        {
            return true;
        }

        public ResourceController GetController(string descript)
        {
            return null;
        }

        public IEntityAdapter GetRows(string descript)
        {
            return null;
        }

        public IEnumerable<AuthResEntity> GetScriptFunctions(string descript)
        {
            return Enumerable.Empty<AuthResEntity>();
        }
    }
}
