// Stand-in for the drive server (ICSC): the sample rates its data monitor offers, in samples per second.
namespace ICSC
{
    public enum SampleDataRate
    {
        Hz100 = 100,
        Hz250 = 250,
        Hz500 = 500,
        Hz1000 = 1000,
    }
}
