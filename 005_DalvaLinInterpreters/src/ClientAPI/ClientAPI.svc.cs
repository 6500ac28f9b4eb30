using DalvaLin.Common;
using DalvaLin.Core;
using System.Diagnostics;

using Eagle._Attributes;
using Eagle._Constants;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace DalvaLin.Interpreters.ClientAPI
{
  [System.Diagnostics.DebuggerStepThrough]
  [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
  public class ClientAPIClient
  : System.ServiceModel.ClientBase<DalvaLin.Interpreters.ClientAPI.IClientAPI>,
      DalvaLin.Interpreters.ClientAPI.IClientAPI {

    public ClientAPIClient() {
    }

    public ClientAPIClient(string endpointConfigurationName) :
    base(endpointConfigurationName) {
    }

    public ClientAPIClient(string endpointConfigurationName, string remoteAddress) :
    base(endpointConfigurationName, remoteAddress) {
    }

    public ClientAPIClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
    base(endpointConfigurationName, remoteAddress) {
    }

    public ClientAPIClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
    base(binding, remoteAddress) {
    }

    public void CreateJob(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config) {
      base.Channel.CreateJob(type, config);
    }

    public System.Threading.Tasks.Task CreateJobAsync(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config) {
      return base.Channel.CreateJobAsync(type, config);
    }

    public void DeleteJob(int jobId) {
      base.Channel.DeleteJob(jobId);
    }

    public System.Threading.Tasks.Task DeleteJobAsync(int jobId) {
      return base.Channel.DeleteJobAsync(jobId);
    }

    public void EditJob(int jobId, DalvaLin.Common.JobConfiguration config) {
      base.Channel.EditJob(jobId, config);
    }

    public System.Threading.Tasks.Task EditJobAsync(int jobId, DalvaLin.Common.JobConfiguration config) {
      return base.Channel.EditJobAsync(jobId, config);
    }

    public DalvaLin.Core.Job[] GetJobList() {
      return base.Channel.GetJobList();
    }

    public System.Threading.Tasks.Task<DalvaLin.Core.Job[]> GetJobListAsync() {
      return base.Channel.GetJobListAsync();
    }

    public void ResetJob(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
      base.Channel.ResetJob(jobId, srcAuth, dstAuth);
    }

    public System.Threading.Tasks.Task ResetJobAsync(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
      return base.Channel.ResetJobAsync(jobId, srcAuth, dstAuth);
    }

    public void StartJob(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
      base.Channel.StartJob(jobId, srcAuth, dstAuth);
    }

    public System.Threading.Tasks.Task StartJobAsync(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
      return base.Channel.StartJobAsync(jobId, srcAuth, dstAuth);
    }

    public void StopJob(int jobId) {
      base.Channel.StopJob(jobId);
    }

    public System.Threading.Tasks.Task StopJobAsync(int jobId) {
      return base.Channel.StopJobAsync(jobId);
    }

    public DalvaLin.Common.AuthorizationMethod GetSourceAuthorizationMethod(int jobId) {
      return base.Channel.GetSourceAuthorizationMethod(jobId);
    }

    public System.Threading.Tasks.Task<DalvaLin.Common.AuthorizationMethod> GetSourceAuthorizationMethodAsync(int jobId) {
      return base.Channel.GetSourceAuthorizationMethodAsync(jobId);
    }

    public DalvaLin.Common.AuthorizationMethod GetDestinationAuthorizationMethod(int jobId) {
      return base.Channel.GetDestinationAuthorizationMethod(jobId);
    }

    public System.Threading.Tasks.Task<DalvaLin.Common.AuthorizationMethod> GetDestinationAuthorizationMethodAsync(int jobId) {
      return base.Channel.GetDestinationAuthorizationMethodAsync(jobId);
    }

    public string GetSourceAuthorizationUrl(int jobId) {
      return base.Channel.GetSourceAuthorizationUrl(jobId);
    }

    public System.Threading.Tasks.Task<string> GetSourceAuthorizationUrlAsync(int jobId) {
      return base.Channel.GetSourceAuthorizationUrlAsync(jobId);
    }

    public string GetDestinationAuthorizationUrl(int jobId) {
      return base.Channel.GetDestinationAuthorizationUrl(jobId);
    }

    public System.Threading.Tasks.Task<string> GetDestinationAuthorizationUrlAsync(int jobId) {
      return base.Channel.GetDestinationAuthorizationUrlAsync(jobId);
    }
  }
}
