using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.Adapter.DataClient;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Adapters.Internal
{
    /// <summary>
    /// The adapter of entity resources: Descript is an EntityDescript naming an entity type of
    /// the store, whose rows are shown paged.
    /// </summary>
    public class EntityAdapter : IResAdapter
    {
        public bool Verify(string descript)
        {
            try
            {
                return GetRows(descript) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ResourceController GetController(string descript)
        {
            IEntityAdapter rows = GetRows(descript);
            return rows == null ? null : new ResourceController(rows.GetMetaInfo(), IsTree(descript));
        }

        public virtual IEntityAdapter GetRows(string descript)
        {
            return ResourceAdapterFactory.GetEntityAdapter(JsonSerializer.ToObject(new EntityDescript(), descript).TypeName, "auth");
        }

        public virtual IEnumerable<AuthResEntity> GetScriptFunctions(string descript)
        {
            return Enumerable.Empty<AuthResEntity>();
        }

        protected virtual bool IsTree(string descript)
        {
            return false;
        }
    }

    /// <summary>
    /// The adapter of org resources: the org units, as a tree, with script functions that stand
    /// for the current user and the current user's department.
    /// </summary>
    public class OrgAdapter : EntityAdapter
    {
        public static readonly AuthResEntity[] ScriptFunctions =
        {
            new AuthResEntity { Key = "$CurrentUser", Name = "Current user" },
            new AuthResEntity { Key = "$CurrentUserDept", Name = "Current user's department" }
        };

        public override IEnumerable<AuthResEntity> GetScriptFunctions(string descript)
        {
            return ScriptFunctions;
        }

        protected override bool IsTree(string descript)
        {
            return true;
        }
    }

    /// <summary>
    /// The adapter of data client resources: Descript is a DataJsonContract; child rows are
    /// flat and paged, others a tree by the contract's ParentField.
    /// </summary>
    public class DataClientAdapter : EntityAdapter
    {
        public override IEntityAdapter GetRows(string descript)
        {
            DataJsonContract contract = Contract(descript);
            return EntityTypeAdapter.Of(contract.TypeName, contract.RelationType == DataRelationType.child ? null : contract.ParentField);
        }

        protected override bool IsTree(string descript)
        {
            return Contract(descript).RelationType != DataRelationType.child;
        }

        static DataJsonContract Contract(string descript)
        {
            return JsonSerializer.ToObject(new DataJsonContract(), descript);
        }
    }
}
