/*
 * WCF service contract whose operations mostly query and control projects identified by a long
 * uid. Every DBSYNC operation except MakeProjectPwd takes validID and validPwd as its first two
 * arguments. The uid that the per-project calls need comes from FindUIDByName or FindUIDByGUID.
 */
using System.ServiceModel;

namespace ThirdPartyQuery
{
    /// <summary>
    /// The explicit contract and operation Name values fix the names used on the wire, so renaming
    /// the C# members does not change what clients call.
    /// </summary>
    [ServiceContract(Name="IThirdPartyQuery")]
    public interface IThirdPartyQuery
    {
        [OperationContract(Name="Test")]
        int Test();
        [OperationContract(Name="Connect")]
        int Connect(string validID, string validPwd, string messageVersion);
        [OperationContract(Name="DBSYNC_FindUIDByName")]
        long DBSYNC_FindUIDByName(string validID, string validPwd, string projectName);
        /// <summary>
        /// Unlike the other DBSYNC operations, this one takes a single input string and no validID
        /// or validPwd.
        /// </summary>
        [OperationContract(Name="DBSYNC_MakeProjectPwd")]
        string DBSYNC_MakeProjectPwd(string input);
        [OperationContract(Name="DBSYNC_FindUIDByGUID")]
        long DBSYNC_FindUIDByGUID(string validID, string validPwd, string guid);
        [OperationContract(Name="DBSYNC_IsProjectRunning")]
        bool DBSYNC_IsProjectRunning(string validID, string validPwd, long uid);
        [OperationContract(Name="DBSYNC_StartProject")]
        int DBSYNC_StartProject(string validID, string validPwd, long uid);
        [OperationContract(Name="DBSYNC_StopProject")]
        int DBSYNC_StopProject(string validID, string validPwd, long uid);
        [OperationContract(Name="DBSYNC_SetProjectEnabled")]
        bool DBSYNC_SetProjectEnabled(string validID, string validPwd, long uid, int enable);
        [OperationContract(Name="DBSYNC_GetProjectProgress")]
        float DBSYNC_GetProjectProgress(string validID, string validPwd, long uid);
        [OperationContract(Name="DBSYNC_GetProjectState")]
        int DBSYNC_GetProjectState(string validID, string validPwd, long uid);
        [OperationContract(Name="DBSYNC_GetProjectMessage")]
        string DBSYNC_GetProjectMessage(string validID, string validPwd, long uid);
        [OperationContract(Name="DBSYNC_ParseDBLogMessage")]
        string DBSYNC_ParseDBLogMessage(string validID, string validPwd, long code, string args);
    }
}
