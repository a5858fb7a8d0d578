/*
 * Contract for fetching a customer's syncable records from the backend and for reporting ad
 * clicks.
 */
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorneVia.Services
{
    public interface ICBRService
    {
        Task<List<T>> GetDataAsync<T>(string apiUrl, DateTime? lastModifiedDT) where T : ISyncableObject, new();
        /// <summary>
        /// Returns void, so callers cannot await the post or learn whether it succeeded.
        /// </summary>
        void LogWelrorelAdClick(IWelrorelAd welrorelAd, string source, string deviceModel);
    }
}
