#pragma warning disable 1591

namespace JalvaTec.Core.Globalization.Manager.ResourcesCultureDatasetTableAdapters {

    public class ResourcesCultureDataset {

        public ResourcesCultureDataset() {
        }
    }
}
