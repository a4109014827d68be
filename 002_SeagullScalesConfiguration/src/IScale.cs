namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// A scale protocol: its commands, and how its answers read. A null command is one the
    /// protocol lacks.
    /// </summary>
    public interface IScale
    {
        bool HasTareCommand { get; }

        bool HasClearTareWeightCommand { get; }

        string StableWeightCommand { get; }

        string ImmediateWeightCommand { get; }

        string TareCommand { get; }

        string TareWeightCommand { get; }

        string ClearTareWeightCommand { get; }

        /// <summary>
        /// False when the answer is an error; the weight is null when the answer carries none.
        /// </summary>
        bool ReadAnswer(string answer, out Weight weight, out bool stable);
    }
}
