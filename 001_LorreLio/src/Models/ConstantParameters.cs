/*
 * Supplies pricing figures as nullable doubles. Each one is read from the server's global
 * key/value settings on its first get and cached in its backing field. A setter overrides the
 * cached figure, and setting null makes the next get read the settings again. Because the cache
 * persists, ServerSettings must be assigned before the first read; a later change is not seen
 * until the field is cleared. AppSettings is the shape in which those settings arrive.
 */
using System.Globalization;
using System.Linq;

namespace LorreLio.Models
{
    public class ConstantParameters
    {
        public AppSettings ServerSettings { get; set; }
        /// <summary>
        /// Null means not loaded yet, and the getter fills it on the next read.
        /// </summary>
        private double? flatfee;
        public double? FlatFee
        {
            get
            {
                // A Value that is present but is not a number in invariant format, such as an
                // empty string, throws FormatException. A matching key whose Value is null takes
                // the default.
                if (flatfee == null)
                {
                    // Falls back to the default when the settings or the key are missing; a key
                    // listed twice throws. The value is parsed with a dot as the decimal point.
                    flatfee = double.Parse(ServerSettings?.GlobalSettings?.SingleOrDefault(s => s.Key == "FlatFee")?.Value ?? "15.00", CultureInfo.InvariantCulture);
                }
                return flatfee;
            }
            set
            {
                flatfee = value;
            }
        }

        private double? volumeMultiplier;
        public double? VolumeMultiplier
        {
            get
            {
                if (volumeMultiplier == null)
                {
                    volumeMultiplier = double.Parse(ServerSettings?.GlobalSettings?.SingleOrDefault(s => s.Key == "VolumeMultiplier")?.Value ?? "0.05", CultureInfo.InvariantCulture);
                }
                return volumeMultiplier;
            }
            set
            {
                volumeMultiplier = value;
            }
        }


        private double? timeMultiplier;
        public double? TimeMultiplier
        {
            get
            {
                if (timeMultiplier == null)
                {
                    timeMultiplier = double.Parse(ServerSettings?.GlobalSettings?.SingleOrDefault(s => s.Key == "TimeMultiplier")?.Value ?? "0.0", CultureInfo.InvariantCulture);
                }
                return timeMultiplier;
            }
            set
            {
                timeMultiplier = value;
            }
        }

        private double? milesMultiplier;
        public double? MilesMultiplier
        {
            get
            {
                if (milesMultiplier == null)
                {
                    milesMultiplier = double.Parse(ServerSettings?.GlobalSettings?.SingleOrDefault(s => s.Key == "MilesMultiplier")?.Value ?? "0.00", CultureInfo.InvariantCulture);
                }
                return milesMultiplier;
            }
            set
            {
                milesMultiplier = value;
            }
        }
        private double? assistanceCost;
        public double? AssistanceCost
        {
            get
            {
                if (assistanceCost == null)
                {
                    assistanceCost = double.Parse(ServerSettings?.GlobalSettings?.SingleOrDefault(s => s.Key == "AssistanceCost")?.Value ?? "20.00", CultureInfo.InvariantCulture);
                }
                return assistanceCost;
            }
            set
            {
                assistanceCost = value;
            }
        }
        private double? tripCommission;
        public double? TripCommission
        {
            get
            {
                if (tripCommission == null)
                {
                    tripCommission = double.Parse(ServerSettings?.GlobalSettings?.SingleOrDefault(s => s.Key == "TripCommission")?.Value ?? "0.25", CultureInfo.InvariantCulture);
                }
                return tripCommission;
            }
            set
            {
                tripCommission = value;
            }
        }
    }

    /// <summary>
    /// Holds the server's settings. GlobalSettings is the array that the ConstantParameters getters
    /// search by Key, and UserSettings is kept untyped as object.
    /// </summary>
    public class AppSettings
    {
        public Globalsetting[] GlobalSettings { get; set; }
        public object UserSettings { get; set; }
    }
}
