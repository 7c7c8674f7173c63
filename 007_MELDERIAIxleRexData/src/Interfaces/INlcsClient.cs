/*
 * Declares a typed GET, two JSON POST calls, one returning a bool and one a typed result, and a
 * language update.
 */
using MELDERIA.Desktop.Common.Models;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Data.Interfaces
{
    public interface INlcsClient
    {
        Task<T> Get<T>(string endPoint);

        Task<bool> PostAsJson<TContent>(string endpoint, TContent value);

        Task<TResult> PostAsJson<TContent, TResult>(string endpoint, TContent value);

        void UpdateCurrentLanguage(Language language);
    }
}
