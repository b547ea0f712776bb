namespace PlatformCommon
{
    /// <summary>
    /// One motion session as shown: its start, duration, counts, distance and temperature.
    /// </summary>
    public class SessionItem
    {
        public string Start { get; set; }
        public string Duration { get; set; }
        public string Respawns { get; set; }
        public string Crashes { get; set; }
        public string Syncs { get; set; }
        public string Distance { get; set; }
        public string Temperature { get; set; }

        public SessionItem(string start, string duration, string respawns, string crashes, string syncs, string distance, string temperature)
        {
            Start = start;
            Duration = duration;
            Respawns = respawns;
            Crashes = crashes;
            Syncs = syncs;
            Distance = distance;
            Temperature = temperature;
        }

        public void Update(SessionItem item)
        {
            Start = item.Start;
            Duration = item.Duration;
            Respawns = item.Respawns;
            Crashes = item.Crashes;
            Syncs = item.Syncs;
            Distance = item.Distance;
            Temperature = item.Temperature;
        }
    }
}
