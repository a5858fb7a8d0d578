/*
 * Plain data holder for one ad log record, with no table mapping.
 */
namespace NorneVia.Models
{
    public class WelrorelAdLog
    {
        public int CustomerId { get ; set; }
        public int AdId { get; set; }
        public string Url { get; set; }
        public string Source { get; set; }
        public string Device { get; set; }
    }

}
