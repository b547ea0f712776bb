/*
 * Holds the servo list and runs bulk commands over it. Each command filters items by
 * BellarexServoType (linear struts or rotation) and forwards to the per-item method. The IsAll and
 * IsAny queries fold each item's flags into one answer; on an empty list, IsAll gives true and
 * IsAny gives false. It also keeps a dictionary of named tunings with the current linear and
 * rotation picks. AddSample fills a bounded queue of CSV rows and GetLogCSV reads it, both under a
 * lock on that queue, so sampling and export can run on different threads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PlatformCommon
{
    /// <summary>
    /// The platform's servos (one per drive, by Index), the tunings for their drives and a history
    /// of what they reported, for the Servo.csv log.
    /// </summary>
    public class BellarexServoManager
    {
        public List<BellarexServoItem> Items = new List<BellarexServoItem>();
        /// <summary>
        /// Four preset tunings keyed "9" to "12". The dictionary is public, and entries dropped by
        /// RemoveTuning are then skipped by SelectTuning.
        /// </summary>
        public Dictionary<string, BellarexServoTuning> Tunings = new Dictionary<string, BellarexServoTuning>
        {
            { "9", new BellarexServoTuning("9", 800, 400, 10) },
            { "10", new BellarexServoTuning("10", 1000, 500, 20) },
            { "11", new BellarexServoTuning("11", 1200, 600, 30) },
            { "12", new BellarexServoTuning("12", 1400, 700, 40) },
        };
        public BellarexServoTuning LinearTuning;
        public BellarexServoTuning RotationTuning;

        readonly Queue<string> history = new Queue<string>();
        /// <summary>
        /// A count of rows per servo, not of total rows; AddSample multiplies it by the number of
        /// servos.
        /// </summary>
        int sampleLimit = 1000;

        public BellarexServoManager()
        {
            // Both keys exist in the presets, so a new manager always starts with both tunings
            // set.
            SelectTuning("10", "9");
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public void Add(BellarexServoItem item)
        {
            // A negative Index means unassigned and gets one past the current maximum. For
            // example, existing indexes 0, 1 and 3 give the new item 4, and the first item gets 0.
            // Non-negative indexes are not checked for duplicates.
            if (item.Index < 0)
                item.Index = Items.Count == 0 ? 0 : Items.Max(i => i.Index) + 1;
            Items.Add(item);
        }

        public BellarexServoItem Get(string name)
        {
            // Returns null when no name matches, and the first match when names repeat.
            return Items.FirstOrDefault(i => i.Name == name);
        }

        public BellarexServoItem GetByIndex(int index)
        {
            // First throws InvalidOperationException when no item has that index, unlike Get,
            // which returns null.
            return Items.First(i => i.Index == index);
        }

        public IEnumerable<BellarexServoItem> GetByType(BellarexServoType type)
        {
            return Items.Where(i => i.Type == type);
        }

        /// <summary>The index-th servo of a type, counted from the end when reverse is set.</summary>
        public BellarexServoItem GetTypeByIndex(int index, BellarexServoType type, bool reverse)
        {
            var items = GetByType(type).ToList();
            // Counting follows insertion order in Items. With three linear servos, index 0 with
            // reverse picks element 2. An index outside the count throws
            // ArgumentOutOfRangeException.
            return items[reverse ? items.Count - 1 - index : index];
        }

        public int GetCountByType(BellarexServoType type)
        {
            return GetByType(type).Count();
        }

        public void RemoveTuning(string key)
        {
            Tunings.Remove(key);
        }

        /// <summary>Selects the tunings by key; a key no longer held leaves that tuning as it was.</summary>
        public void SelectTuning(string linearKey, string rotationKey)
        {
            // A null key would make TryGetValue throw, so it is replaced by an empty string and
            // looked up like any other key.
            if (Tunings.TryGetValue(linearKey ?? "", out BellarexServoTuning linear))
                LinearTuning = linear;
            if (Tunings.TryGetValue(rotationKey ?? "", out BellarexServoTuning rotation))
                RotationTuning = rotation;
        }

        public void SetSampleLimit(int limit)
        {
            // Not range-checked here; AddSample treats a negative limit as 0.
            sampleLimit = limit;
        }

        public void SetAllLinearCalibrationInches(double calibrationInches, double centerInches)
        {
            foreach (var item in GetByType(BellarexServoType.Linear))
            {
                item.CalibrationInches = calibrationInches;
                item.CenterInches = centerInches;
            }
        }

        public void SetAllInputEnabled(bool enabled)
        {
            Items.ForEach(i => i.InputEnabled = enabled);
        }

        public void SetAllInputMode(BellarexInputMode mode)
        {
            Items.ForEach(i => i.InputMode = mode);
        }

        public void SetAllPosProfileSafe()
        {
            Items.ForEach(i => i.SetPosProfileSafe());
        }

        public void SetAllPosProfileActive()
        {
            Items.ForEach(i => i.SetPosProfileActive());
        }

        public void SetAllLinearPosProfileActiveConfiguration(double velocity, double acceleration)
        {
            foreach (var item in GetByType(BellarexServoType.Linear))
                item.SetPosProfileActiveConfiguration(velocity, acceleration);
        }

        public void SetAllRotationPosProfileActiveConfiguration(double velocity, double acceleration)
        {
            foreach (var item in GetByType(BellarexServoType.Rotation))
                item.SetPosProfileActiveConfiguration(velocity, acceleration);
        }

        public void SetAllLinearHomeProfile()
        {
            foreach (var item in GetByType(BellarexServoType.Linear))
                item.SetHomeProfile();
        }

        /// <summary>The struts go to the bottom of their travel, or to their centre.</summary>
        public void SetAllLinearPosPark(bool useCenter)
        {
            foreach (var item in GetByType(BellarexServoType.Linear))
                item.SetLinearPosInches(useCenter ? item.CenterInches : item.InchesBottom, 0);
        }

        /// <summary>The shipping position, where the blocks go in: the struts' centre.</summary>
        public void SetAllLinearPosShip()
        {
            SetAllLinearPosPark(true);
        }

        /// <summary>Forward: every strut to the top of its travel; back: to the bottom.</summary>
        public void SetAllPosTest(bool forward)
        {
            foreach (var item in GetByType(BellarexServoType.Linear))
                item.SetLinearPosInches(forward ? item.InchesTop : item.InchesBottom, 0);
            SetAllRotationPosDegreesFromOutput();
        }

        /// <summary>Rotation holds where it is.</summary>
        public void SetAllRotationPosDegreesFromOutput()
        {
            // Makes each rotation target equal the position its drive last reported, so the drive
            // is not asked to move.
            foreach (var item in GetByType(BellarexServoType.Rotation))
                item.TargetCounts = item.Output.Position;
        }

        /// <summary>After the rotation drive took its present position as home.</summary>
        public void SetAllRotationPosDegreesZero()
        {
            foreach (var item in GetByType(BellarexServoType.Rotation))
                item.SetRotationPosDegrees(0);
        }

        /// <summary>Rotation turns the shorter way to the given heading (modulo 360 degrees).</summary>
        public void SetAllRotationAbsoluteDegreesReturnToStart(double degrees)
        {
            foreach (var item in GetByType(BellarexServoType.Rotation))
            {
                // C# % keeps the sign of the dividend, so the turn lies in (-360, 360) and the two
                // checks fold it into [-180, 180]. Example: heading 10 from Position 350 gives
                // -340, then 20, so the target is 370. The target is not wrapped, so it can leave
                // the 0–360 range.
                double turn = (degrees - item.Position) % 360;
                if (turn > 180) turn -= 360;
                if (turn < -180) turn += 360;
                item.SetRotationPosDegrees(item.Position + turn);
            }
        }

        public bool IsAllZeroSpeed()
        {
            return Items.All(i => i.IsZeroSpeed);
        }

        public bool IsAllTargetReached()
        {
            return Items.All(i => i.IsTargetReached);
        }

        public bool IsAllLinearTargetReached()
        {
            return GetByType(BellarexServoType.Linear).All(i => i.IsTargetReached);
        }

        public bool IsAllLinearReferenceFound()
        {
            return GetByType(BellarexServoType.Linear).All(i => i.IsReferenceFound);
        }

        public bool IsAllLinearHomeReached()
        {
            return GetByType(BellarexServoType.Linear).All(i => i.IsHomeReached);
        }

        public bool IsAnyDin(BellarexDin din)
        {
            return Items.Any(i => i.IsDin(din));
        }

        public bool IsAnyFaulted()
        {
            return Items.Any(i => i.IsFaulted);
        }

        public bool IsAnyMismatch()
        {
            return Items.Any(i => i.IsMismatch);
        }

        public bool IsAnySwitchDisable()
        {
            return Items.Any(i => i.IsSwitchDisable);
        }

        /// <summary>The faulted servos with their drive error codes, e.g. "REAR 0x7500".</summary>
        public string[] GetAllFaultNames()
        {
            // Each error code is printed as four upper-case hex digits.
            return Items.Where(i => i.IsFaulted).Select(i => i.Name + " 0x" + i.Output.ErrorCode.ToString("X4")).ToArray();
        }

        public string[] GetAllMismatchNames()
        {
            return Items.Where(i => i.IsMismatch).Select(i => i.Name).ToArray();
        }

        public double GetAllDriveIItMax()
        {
            // Max throws on an empty sequence, so no servos yields 0.
            return Items.Count == 0 ? 0 : Items.Max(i => i.Output.DriveIIt);
        }

        public double GetAllDriveTempMax()
        {
            return Items.Count == 0 ? 0 : Items.Max(i => i.Output.DriveTemp);
        }

        /// <summary>Adds one row per servo to the history, keeping the last sample limit rows.</summary>
        public void AddSample()
        {
            lock (history)
            {
                // A time of day with milliseconds in the invariant culture; every row from one
                // call shares it.
                string time = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
                foreach (var i in Items)
                {
                    var o = i.Output;
                    // Column order must stay in step with the header that GetLogCSV writes.
                    history.Enqueue(string.Join(",", time, i.Name, "0x" + o.StatusWord.ToString("X4"), i.TargetCounts, o.Position, o.Velocity,
                        o.FollowingError, "0x" + o.DigitalInputs.ToString("X"), "0x" + o.DigitalOutputs.ToString("X"), o.DriveTemp, o.DriveIIt, "0x" + o.ErrorCode.ToString("X4")));
                }
                // Drops the oldest rows first. For example, a limit of 1000 with 6 servos keeps
                // 6000 rows. Math.Max(1, …) keeps the bound at the limit when there are no servos,
                // and a negative limit empties the queue.
                while (history.Count > Math.Max(0, sampleLimit) * Math.Max(1, Items.Count))
                    history.Dequeue();
            }
        }

        public string GetLogCSV()
        {
            var csv = new StringBuilder("Time,Servo,Status,Target,Position,Velocity,FollowingError,Inputs,Outputs,Temp,IIt,Error\r\n");
            // Enumerating while AddSample changed the queue would throw, so the rows are copied
            // under the same lock.
            lock (history)
                foreach (string row in history)
                    csv.Append(row).Append("\r\n");
            return csv.ToString();
        }
    }
}
