/*
 * Serves Label entities through the platform's generic entity service.
 */
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Auth.Biz.Services
{
    public class LabelService : EntityService<Label>, ILabelService
    {
    }
}
