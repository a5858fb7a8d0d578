/*
 * Settings rows (DbIni) read by item name as text, int or date-time, and written back as text;
 * SyncManager keeps its last-sync time here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IDbIniRepository : IDataRepository<DbIni>
    {
        Task<DateTime?> GetDateTimeValue(string item);
        Task<int?> GetIntValue(string item);
        Task<string> GetValue(string item);
        Task UpdateValue(string item, string value);
    }
}
