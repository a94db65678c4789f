namespace TimberDimensions.Framework.BaseFramework.Constants
{
    public static class CommonConstants
    {
        public const string DYNAMIC_VIEW_MODEL = "VIEW_MODEL";
        /// <summary>
        /// Attribute name under which the JSON settings are stored on the model object; changing it
        /// orphans values saved under the old name.
        /// </summary>
        public const string BRITEMEX_TEKLA_ATTRIBUTE = "BritemexJson";
        public const string ATTRIBUTE_FOLDER = "attributes";
        /// <summary>
        /// Double extension, so a file name ends in ".britemex.json" and differs from plain JSON
        /// files in the attributes folder.
        /// </summary>
        public const string FILE_EXTENSION = ".britemex.json";
    }
}
