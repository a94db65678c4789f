/*
 * Carries one named setting with its value and a separate display value.
 */
namespace TimberFrame.DashboardCode.SubSettingCreators.Models
{
    public class SubSettingToken
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public object VisibleValue { get; set; }
    }
}
