/*
 * Holds the same ad click fields as WelrorelAdLog and turns itself into that entity through Map.
 */
using NorneVia.Common.ModelContracts;

namespace NorneVia.Services.Entities
{
    public class WelrorelAdLogRequest
    {
        public int CustomerId { get; set; }

        public int AdId { get; set; }

        public string Url { get; set; }

        public string Source { get; set; }

        public string Device { get; set; }

        /// <summary>
        /// Copies every field one-to-one into a new WelrorelAdLog.
        /// </summary>
        public WelrorelAdLog Map()
        {
            // Strings are copied as references, so a null Url, Source or Device stays null in the
            // result.
            return new WelrorelAdLog
            {
                CustomerId = CustomerId,
                AdId = AdId,
                Url = Url,
                Source = Source,
                Device = Device,
            };
        }
    }
}
