using System;
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Auth.Biz.Entities;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Biz.Services
{
    public class MateDataServiceService : IMateDataServiceService
    {
        public ResourceController GetCtrl(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public IResAdapter GetAdapter(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public bool Verify(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public IGTPPropertyInfoCollection GetMetaDataInfo(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public IGTPPropertyInfoCollection GetMetaDataInfoByType(string fullType)
        {
            throw new NotImplementedException();
        }

        public IList GetDataList(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public GeneralDataPageInfo GetPagedList(string adapterType, string adapterDesc, int pageSize, int pageIndex, string condition)
        {
            throw new NotImplementedException();
        }

        public GeneralDataPageInfo GetPageedListByType(string type, int pageSize, int pageIndex)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IAuthResEntity> GetSelectedDataList(string adapterType, string adapterDesc, string filter)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TreeNodeItem> GetRootResource(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TreeNodeItem> GetChildResources(string adapterType, string adapterDesc, string pid, string type)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TreeNodeItem> GetRootByType(string type)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TreeNodeItem> GetChildNode(string type, string pid, string nodeType)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TreeNodeItem> GetOguRoot(int type)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TreeNodeItem> GetOguChild(int type, long id, OguType scene)
        {
            throw new NotImplementedException();
        }

        public bool IsFromOrgScriptFn(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public bool ScriptFnSupported(string adapter, string descript)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<AuthResEntity> GetScriptFunctions(string adapterType, string adapterDesc)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<AuthResEntity> GetScriptFunctionsByType(string fullName)
        {
            throw new NotImplementedException();
        }
    }
}
