/*
 * Declares the WCF service contract through which clients manage migration jobs by integer id:
 * creating, editing, deleting, listing, starting, stopping and resetting them, and asking how each
 * job's source and destination are authorized.
 */
using System.Collections.Generic;
using System.ServiceModel;
using DalvaLin.Common;

namespace DalvaLin.Core
{
    [ServiceContract]
    public interface IClientAPI
    {
        [OperationContract]
        void CreateJob(JobTypes type, JobConfiguration config);

        [OperationContract]
        void DeleteJob(int jobId);

        [OperationContract]
        void EditJob(int jobId, JobConfiguration config);
        
        [OperationContract]
        IList<Job> GetJobList();
        
        [OperationContract]
        void ResetJob(int jobId, AuthorizationData srcAuth, AuthorizationData dstAuth);
        
        /// <summary>
        /// Both authorization arguments default to null, so C# callers may start a job without
        /// them; ResetJob has no such defaults.
        /// </summary>
        [OperationContract]
        void StartJob(int jobId, AuthorizationData srcAuth = null, AuthorizationData dstAuth = null);
        
        [OperationContract]
        void StopJob(int jobId);

        [OperationContract]
        AuthorizationMethod GetSourceAuthorizationMethod(int jobId);

        [OperationContract]
        AuthorizationMethod GetDestinationAuthorizationMethod(int jobId);

        [OperationContract]
        string GetSourceAuthorizationUrl(int jobId);

        [OperationContract]
        string GetDestinationAuthorizationUrl(int jobId);
    }
}
