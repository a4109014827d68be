using System.Linq;

namespace Seagull.Scales.Configuration
{
    public class ScaleModel
    {
        public string Name { get; set; }

        public bool AlwaysAutoCaptureStableWeight { get; set; }
    }

    /// <summary>
    /// The known scale models; an unknown name has none.
    /// </summary>
    public static class ScaleModelsDepot
    {
        private static readonly ScaleModel[] ScaleModels =
        {
            new ScaleModel { Name = "SICS" },
            new ScaleModel { Name = "SICS Checkout", AlwaysAutoCaptureStableWeight = true },
        };

        public static ScaleModel GetScaleModel(string name)
        {
            return ScaleModels.FirstOrDefault(model => model.Name == name);
        }
    }
}
