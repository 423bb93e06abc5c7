/*
 * Registers, edits, lists and deletes labels through ILabelService; ListLabels hides labels marked
 * inner, while ListAllLabels returns them all.
 */
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Biz.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.WebUI.Controllers;
using System.Collections.Generic;

namespace VALRELIO.Auth.Action.RegCenter
{
    /// <summary>
    /// 标签行为
    /// </summary>
    public class AuthLabelAction: ActionBase
    {
        private readonly ILabelService svc = ServiceFactory.GetService<ILabelService>();

        public long RegLabel(Label entity)
        {
            return svc.InsertEntity(entity);
        }

        public void ModifyLabel(Label entity)
        {
            svc.UpdateEntity(entity);
        }

        public List<Label> ListLabels()
        {
            // ListAllLabels returns a new list, so removing inner labels here leaves the service's
            // collection untouched.
            var list = ListAllLabels();
            list.RemoveAll(lb => lb.LabelIsinner);
            return list;
        }

        public List<Label> ListAllLabels() {
            return new List<Label>(svc.GetList());
        }

        public int DelLabel(Label entity)
        {
            // Only the LabelId of the passed label is used, and the service's delete result is
            // returned.
            return svc.DeleteEntity(entity.LabelId);
        }


    }
}
