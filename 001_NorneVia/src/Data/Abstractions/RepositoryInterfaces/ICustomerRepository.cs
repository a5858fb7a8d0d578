/*
 * Storage for Customer rows; adds nothing to the generic contract.
 */
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface ICustomerRepository : IDataRepository<Customer>
    {
    }
}
