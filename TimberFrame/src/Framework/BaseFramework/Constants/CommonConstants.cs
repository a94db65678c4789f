namespace TimberFrame.Framework.BaseFramework.Constants
{
    public static class CommonConstants
    {
        /// <summary>
        /// Key names and file naming constants; renaming them breaks lookup of data saved under the
        /// old names.
        /// </summary>
        public const string DYNAMIC_VIEW_MODEL = "VIEW_MODEL";
        public const string BRITEMEX_TEKLA_ATTRIBUTE = "BritemexJson";
        public const string ATTRIBUTE_FOLDER = "attributes";
        /// <summary>
        /// Attribute files end in this double extension, for example "wall.britemex.json".
        /// </summary>
        public const string FILE_EXTENSION = ".britemex.json";
    }
}
