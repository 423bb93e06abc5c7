// Stand-in for the maker's platform (VALRELIO.Runtime): the entity base class.
using System;

namespace VALRELIO.Runtime.DataObject.Entity
{
    /// <summary>
    /// Base of every entity. The key is the property marked with
    /// System.ComponentModel.DataAnnotations.KeyAttribute.
    /// </summary>
    [Serializable]
    public abstract class AbstractEntity
    {
        internal AbstractEntity ShallowCopy()
        {
            return (AbstractEntity)MemberwiseClone();
        }
    }
}
