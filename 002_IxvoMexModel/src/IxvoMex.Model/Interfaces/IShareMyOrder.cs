/*
 * Contract with one asynchronous operation that reports its outcome as a boolean.
 */
using System.Threading.Tasks;

namespace IxvoMex.Model.Interfaces
{
    public interface IShareMyOrder
    {
        Task<bool> Share();
    }
}
