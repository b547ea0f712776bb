/*
 * Plain text fields describing the platform, all null until assigned; pagePlatform shows them.
 */
namespace PlatformCommon
{
    public class PlatformDescription
    {
        public string Type { get; set; }
        public string Variant { get; set; }
        public string Base { get; set; }
        public string Description { get; set; }
        public string Caps { get; set; }
        public string HardwareRevision { get; set; }
    }
}
