using System;
using System.Globalization;

namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// The SICS command set: S stable weight, SI immediate weight, T tare, TA tare weight, TAC clear
    /// tare. An answer repeats the command and a status (S stable, D in motion, A done), then the
    /// value and units: "S S     2.50 lb". Other statuses ("S I", "S +") and "ES" are errors.
    /// </summary>
    public class SicsScale : IScale
    {
        public bool HasTareCommand { get { return true; } }

        public bool HasClearTareWeightCommand { get { return true; } }

        public string StableWeightCommand { get { return "S"; } }

        public string ImmediateWeightCommand { get { return "SI"; } }

        public string TareCommand { get { return "T"; } }

        public string TareWeightCommand { get { return "TA"; } }

        public string ClearTareWeightCommand { get { return "TAC"; } }

        public bool ReadAnswer(string answer, out Weight weight, out bool stable)
        {
            string[] parts = answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            weight = null;
            stable = parts.Length > 1 && parts[1] == "S";
            if (parts.Length < 2 || (parts[1] != "S" && parts[1] != "D" && parts[1] != "A"))
            {
                return false;
            }

            double value;
            int units = parts.Length > 3 ? Array.IndexOf(Weight.Symbols, parts[3]) : -1;
            if (units >= 0 && double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                weight = new Weight(value, (Weight.WeightUnits)units);
            }
            return true;
        }
    }
}
