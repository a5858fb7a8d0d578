/*
 * Ad click record that WELRORELService.LogWelrorelAdClick fills and serializes as the JSON body of
 * a POST.
 */
using NorneVia.Common.ModelContracts;

namespace NorneVia.Services.Entities
{
    public class WelrorelAdLog
    {
        public int CustomerId { get; set; }

        public int AdId { get; set; }

        public string Url { get; set; }

        public string Source { get; set; }

        public string Device { get; set; }
    }
}
