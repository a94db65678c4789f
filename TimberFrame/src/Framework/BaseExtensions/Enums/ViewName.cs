namespace TimberFrame.Framework.BaseExtensions.Enums
{
    // the order, sequence and numbers of elements are fundamental and that means hard coded. Such as PredefinedViewOptions dictionary and SaveView command parameter index in PredefinedViewOptions file
    public enum ViewName
    {
        /// <summary>
        /// Value 0 stays NotDefined so an unset field never reads as a real view.
        /// </summary>
        NotDefined,
        FrontView,
        TopView,
        BackView,
        BottomView,
        PositiveSection,
        NegativeSection
    }
}
