using System;

namespace Seagull.Scales.Configuration
{
    public enum WeightCommandType
    {
        Weight,
        Tare,
    }

    /// <summary>
    /// A reading: the weight with its tare (zero when none), or a null weight when the scale gave
    /// none, or after a tare command.
    /// </summary>
    public class WeightUpdatedEventArgs : EventArgs
    {
        public WeightUpdatedEventArgs(Weight weight, Weight tareWeight, bool stable, WeightCommandType weightCommandType)
        {
            Weight = weight;
            TareWeight = tareWeight;
            Stable = stable;
            WeightCommandType = weightCommandType;
        }

        public Weight Weight { get; private set; }

        public Weight TareWeight { get; private set; }

        public bool Stable { get; private set; }

        public WeightCommandType WeightCommandType { get; private set; }
    }

    public class CapturedWeightArg : EventArgs
    {
        public CapturedWeightArg(Weight netWeight, Weight tareWeight)
        {
            NetWeight = netWeight;
            TareWeight = tareWeight;
        }

        public Weight NetWeight { get; private set; }

        public Weight TareWeight { get; private set; }
    }
}
