/*
 * Contract for a service API that exposes only a read-only URL.
 */
using DalvaLin.Common;
using DalvaLin.ConvertPermission;

namespace DalvaLin.Core
{
   
    public interface IServiceAPI 
    {
        string Url { get; }
    }
}
