/*
 * Handles FnGroup entities with the base entity service's behavior, adding nothing.
 */
using VALRELIO.Auth.Biz.Fn.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Fn.Services
{
    public class FnGroupService : EntityService<FnGroup>, IFnGroupService
    {
    }
}
