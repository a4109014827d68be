namespace Seagull.Scales.Configuration
{
    public enum TareMethod
    {
        Scale,
        Emulated,
    }

    /// <summary>
    /// A scale as the user set it up: its model, its port and how it tares.
    /// </summary>
    public class ScaleDefinition
    {
        public string ScaleModel { get; set; }

        public string PortName { get; set; }

        public TareMethod TareMethod { get; set; }

        public ProtocolSettings ProtocolSettings { get; set; } = new ProtocolSettings();
    }

    public class ProtocolSettings
    {
        public int BaudRate { get; set; } = 9600;

        // Auto-capture takes a stable weight only from this weight up.
        public Weight MinimumStableWeight { get; set; } = new Weight(0, Weight.WeightUnits.Pounds);
    }
}
