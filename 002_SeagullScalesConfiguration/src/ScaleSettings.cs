/*
 * Holds the scale configuration as plain mutable objects: ScaleSettings nests the appearance
 * settings, which nest the circular gauge properties, and each level creates its child on
 * construction so a new object can be edited down the chain without null checks.
 */
namespace Seagull.Scales.Configuration
{
    public class ScaleSettings
    {
        public ScaleAppearanceSettings ScaleAppearanceSettings { get; set; } = new ScaleAppearanceSettings();

        public Weight.WeightUnits WeightUnits { get; set; }
    }

    public class ScaleAppearanceSettings
    {
        public CircularScaleProperties CircularScaleProperties { get; set; } = new CircularScaleProperties();

        public ScaleDisplayBorderStyle BorderStyle { get; set; }
    }

    public class CircularScaleProperties
    {
        public float MinimumValue { get; set; } = 0;

        public float MaximumValue { get; set; } = 100;

        public int MajorTickDivisions { get; set; } = 10;

        public int MinorTickDivisions { get; set; } = 2;

        public float TickMarkTextPointSize { get; set; } = 8;
    }

    public class DigitalScaleProperties
    {
    }
}
