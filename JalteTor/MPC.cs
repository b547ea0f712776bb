/*
 * Holds two unrelated helpers. GravityFilter turns a direction vector into a quaternion and
 * smooths a stored orientation toward each new reading by a weighted blend. MPC downloads a
 * variables page from a local HTTP server and reads it line by line into typed properties. Callers
 * await FetchVariablesAsync and then read the properties, which keep their last parsed values
 * between calls.
 */
using JalteTor;
using System;
using System.Dynamic;
using System.Globalization;
using System.Numerics;
using System.Threading.Tasks;
using System.Net.Http;


namespace JalteTor
{
    public class GravityFilter
    {
        /// <summary>
        /// Alpha değeri filtrenin ağırlığını belirler.
        /// Daha yüksek alpha değerleri, düzleştirmeyi güçlendirir.
        /// </summary>
        public float alpha = 0.98f;

        // Filtrelenmiş yönelimi saklayın
        private Quaternion q = Quaternion.Identity;

        /// <summary>
        /// Verilen vektörden Quaternion oluşturur.
        /// </summary>
        /// <param name="vector">Girdi vektörü.</param>
        /// <returns>Oluşturulan Quaternion.</returns>
        public Quaternion GetQuaternionFromVector(Vector3 vector)
        {
            // Normalising first keeps the dot product with UnitY inside the range Acos accepts for
            // unit vectors.
            vector = Vector3.Normalize(vector);
            float rotationAngle = (float)Math.Acos(Vector3.Dot(vector, Vector3.UnitY));
            Vector3 rotationAxis = Vector3.Normalize(Vector3.Cross(Vector3.UnitY, vector));
            // Along UnitY (or against it) the cross product is zero: any axis across UnitY will do.
            if (float.IsNaN(rotationAxis.X)) rotationAxis = Vector3.UnitX;

            // For (1,0,0): the angle is acos(0) = π/2 and the axis is UnitY × UnitX = (0,0,-1),
            // giving about (0, 0, -0.707, 0.707).
            Quaternion result = Quaternion.CreateFromAxisAngle(rotationAxis, rotationAngle);

            // Y ve Z bileşenlerini değiştir
            float y = result.Y;
            float z = result.Z;
            // Exchanging the Y and Z parts swaps those coordinates of the rotation axis and leaves
            // the angle in W alone, so the example becomes (0, -0.707, 0, 0.707).
            result.Y = z;
            result.Z = y;

            return result;
        }

        /// <summary>
        /// İki Quaternion arasındaki farkla yönelimi günceller.
        /// </summary>
        /// <param name="q1">Kaydedilmiş Quaternion.</param>
        /// <param name="q2">Anlık Quaternion.</param>
        public void Update(Quaternion q1, Quaternion q2)
        {
            // When q1 equals q2 this is the identity, and the blended term is just q2 scaled by 1
            // - alpha.
            Quaternion deltaOrientation = q1 * Quaternion.Inverse(q2);
            // Alpha weights the stored orientation and 1 - alpha the new one. With alpha at 0.98,
            // each call keeps 98% of q and adds 2% of q2 turned by the q1-to-q2 difference; the sum
            // is brought back to unit length, so q stays a rotation.
            q = Quaternion.Normalize(Quaternion.Multiply(q, alpha) + Quaternion.Multiply(q2, 1.0f - alpha) * deltaOrientation);
        }

        /// <summary>
        /// Mevcut filtrelenmiş Quaternion değerini döndürür.
        /// </summary>
        public Quaternion Quaternion
        {
            // Stays at the identity until Update is first called.
            get { return q; }
        }
    }
}

namespace JalteTor
{
    /// <summary>
    /// Each property is written only by ParseVariables, so a value missing from the page keeps
    /// whatever an earlier fetch stored.
    /// </summary>
    public class MPC
    {
        /// <summary>
        /// Plain HTTP to this machine on port 13579.
        /// </summary>
        private const string MPCUrl = "http://localhost:13579/variables.html";

        // Özellikler
        public string FileName { get; private set; }
        public string FilePathArg { get; private set; }
        public string FilePath { get; private set; }
        public string FileDirArg { get; private set; }
        public string FileDir { get; private set; }
        public int State { get; private set; }
        public string StateString { get; private set; }
        public int Position { get; private set; }
        /// <summary>
        /// Built from PositionString, not from the Position number.
        /// </summary>
        public TimeSpan PositionTimeSpan { get; private set; }
        public string PositionString { get; private set; }
        public int Duration { get; private set; }
        public TimeSpan DurationTimeSpan { get; private set; }
        public string DurationString { get; private set; }
        public int VolumeLevel { get; private set; }
        public bool Muted { get; private set; }
        /// <summary>
        /// Read with the invariant culture, so "1.5" parses the same on any system locale.
        /// </summary>
        public float PlaybackRate { get; private set; }
        public string Size { get; private set; }
        public int ReloadTime { get; private set; }
        public string HDR { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// Returns true once the page has been parsed. Any exception is written to the console and
        /// gives false.
        /// </summary>
        public async Task<bool> FetchVariablesAsync()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    string html = await client.GetStringAsync(MPCUrl);
                    ParseVariables(html);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching variables: " + ex.Message);
                return false;
            }
        }

        private void ParseVariables(string html)
        {
            // Each value is expected on its own line, since every line is matched to at most one
            // property.
            var lines = html.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var line in lines)
            {
                // The first pattern found sets the property. Because each pattern includes the
                // closing quote, "id=\"file\"" never matches a filepath line, and "position" never
                // matches positionstring.
                if (line.Contains("id=\"file\"")) FileName = ExtractStringValue(line);
                else if (line.Contains("id=\"filepatharg\"")) FilePathArg = ExtractStringValue(line);
                else if (line.Contains("id=\"filepath\"")) FilePath = ExtractStringValue(line);
                else if (line.Contains("id=\"filedirarg\"")) FileDirArg = ExtractStringValue(line);
                else if (line.Contains("id=\"filedir\"")) FileDir = ExtractStringValue(line);
                else if (line.Contains("id=\"state\"")) State = ExtractValue(line);
                else if (line.Contains("id=\"statestring\"")) StateString = ExtractStringValue(line);
                else if (line.Contains("id=\"position\"")) Position = ExtractValue(line);
                else if (line.Contains("id=\"positionstring\""))
                {
                    PositionString = ExtractStringValue(line);
                    PositionTimeSpan = ParseTimeSpan(PositionString);
                }
                else if (line.Contains("id=\"duration\""))
                {
                    Duration = ExtractValue(line);
                }
                else if (line.Contains("id=\"durationstring\""))
                {
                    DurationString = ExtractStringValue(line);
                    DurationTimeSpan = ParseTimeSpan(DurationString);
                }
                else if (line.Contains("id=\"volumelevel\"")) VolumeLevel = ExtractValue(line);
                else if (line.Contains("id=\"muted\"")) Muted = ExtractValue(line) == 1;
                else if (line.Contains("id=\"playbackrate\"")) PlaybackRate = ExtractFloatValue(line);
                else if (line.Contains("id=\"size\"")) Size = ExtractStringValue(line);
                else if (line.Contains("id=\"reloadtime\"")) ReloadTime = ExtractValue(line);
                else if (line.Contains("id=\"hdr\"")) HDR = ExtractStringValue(line);
                else if (line.Contains("id=\"version\"")) Version = ExtractStringValue(line);
            }
        }

        private TimeSpan ParseTimeSpan(string timeString)
        {
            // "01:02:03" becomes 1 h 2 min 3 s, and "05:30" becomes 5 min 30 s. Any other number
            // of parts gives TimeSpan.Zero.
            var timeParts = timeString.Split(':');
            return timeParts.Length switch
            {
                3 => new TimeSpan(int.Parse(timeParts[0]), int.Parse(timeParts[1]), int.Parse(timeParts[2])),
                2 => new TimeSpan(0, int.Parse(timeParts[0]), int.Parse(timeParts[1])),
                _ => TimeSpan.Zero
            };
        }

        private int ExtractValue(string line)
        {
            var parts = line.Split('>');
            // For <p id="state">2</p>, splitting on '>' makes parts[1] "2</p", and the text before
            // '<' is "2". Text that is not a whole number gives 0.
            return int.TryParse(parts[1].Trim().Split('<')[0], out int value) ? value : 0;
        }

        private float ExtractFloatValue(string line)
        {
            var parts = line.Split('>');
            // Same cut as ExtractValue, but read as a float. Unparseable text gives 0.
            return float.TryParse(parts[1].Trim().Split('<')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;
        }

        private string ExtractStringValue(string line)
        {
            var parts = line.Split('>');
            // A line with no '>' yields an empty string. Otherwise the text between the first '>'
            // and the next '<' is returned, trimmed at the start.
            return parts.Length > 1 ? parts[1].Trim().Split('<')[0] : string.Empty;
        }
    }
}
