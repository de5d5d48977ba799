namespace AssetBundles
{
    /// <summary>
    /// What the sign-in gives for reading the bundles: the models' info, the layer names and the
    /// key they are encrypted with, kept as given.
    /// </summary>
    public class BundlesContext
    {
        public readonly string modelsInfo;
        public readonly string layerNames;
        public readonly string encryptKey;

        public BundlesContext(string modelsInfo, string layerNames, string encryptKey)
        {
            this.modelsInfo = modelsInfo;
            this.layerNames = layerNames;
            this.encryptKey = encryptKey;
        }
    }
}
