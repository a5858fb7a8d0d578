/*
 * Storage for Customer_i18n rows; GetTranslation picks one customer's row for one language id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface ICustomer_i18nRepository : IDataRepository<Customer_i18n>
    {
        Task<Customer_i18n> GetTranslation(int customerId, int langId);
    }
}
