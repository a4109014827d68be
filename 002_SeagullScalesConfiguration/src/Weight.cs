/*
 * Holds a value in one of four units and converts between them through grams. Add and Subtract
 * change the weight in place, while operator + copies the left operand first; sums and comparisons
 * are worked in the left operand's units.
 */
using System.Globalization;

namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// A weight in its units. Arithmetic and comparison convert the other weight to this one's units.
    /// </summary>
    public class Weight
    {
        /// <summary>
        /// Each member's number indexes Symbols and Grams, and SicsScale casts a Symbols index back
        /// to this enum, so the order must match both arrays.
        /// </summary>
        public enum WeightUnits
        {
            Pounds,
            Ounces,
            Kilograms,
            Grams,
        }

        // Symbols and grams per unit, in the order of WeightUnits.
        internal static readonly string[] Symbols = { "lb", "oz", "kg", "g" };
        private static readonly double[] Grams = { 453.59237, 28.349523125, 1000, 1 };

        public Weight(double value, WeightUnits units)
        {
            Value = value;
            Units = units;
        }

        public double Value { get; set; }

        public WeightUnits Units { get; private set; }

        // A null weight adds or subtracts nothing.
        public void Add(Weight weight)
        {
            if (weight != null)
            {
                Value += Convert(weight, Units).Value;
            }
        }

        public void Subtract(Weight weight)
        {
            if (weight != null)
            {
                Value -= Convert(weight, Units).Value;
            }
        }

        public static Weight Convert(Weight weight, WeightUnits units)
        {
            // Converts through grams: 2 lb to kg is 2 × 453.59237 / 1000 = 0.90718474 kg.
            return new Weight(weight.Value * Grams[(int)weight.Units] / Grams[(int)units], units);
        }

        /// <summary>
        /// The text shown for a weight, such as "1.50 lb".
        /// </summary>
        public static string GetDisplayedWeight(double value, WeightUnits units, int digitsAfterDecimalPoint, bool unitsVisible)
        {
            // The "F" format fixes the number of digits and follows the current culture, so 1.5
            // with two digits shows as "1.50", or "1,50" where a comma is the decimal sign.
            string text = value.ToString("F" + digitsAfterDecimalPoint, CultureInfo.CurrentCulture);
            return unitsVisible ? text + " " + Symbols[(int)units] : text;
        }

        public static Weight operator +(Weight a, Weight b)
        {
            Weight sum = new Weight(a.Value, a.Units);
            sum.Add(b);
            return sum;
        }

        private static double Difference(Weight a, Weight b)
        {
            // The right operand is converted to the left's units: 1 kg against 900 g gives 1 − 0.9
            // = 0.1, so 1 kg > 900 g.
            return a.Value - Convert(b, a.Units).Value;
        }

        public static bool operator <(Weight a, Weight b) { return Difference(a, b) < 0; }

        public static bool operator >(Weight a, Weight b) { return Difference(a, b) > 0; }

        public static bool operator <=(Weight a, Weight b) { return Difference(a, b) <= 0; }

        public static bool operator >=(Weight a, Weight b) { return Difference(a, b) >= 0; }
    }
}
