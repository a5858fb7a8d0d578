using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Helpers
{
    /// <summary>
    /// Shared look-ups that pages need outside their own view models.
    /// </summary>
    public interface IServiceLocator
    {
        /// <summary>
        /// The app's customer, with its links translated for the current language.
        /// </summary>
        Task<Customer> GetCustomer();
    }
}
