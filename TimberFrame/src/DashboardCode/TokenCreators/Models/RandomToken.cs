/*
 * Sets ChangeProperty to Value on each RandomParts entry whose FilterProperty text contains
 * FilterValue.
 */
namespace TimberFrame.DashboardCode.TokenCreators.Models
{
    public class RandomToken
    {
        public string FilterProperty { get; set; }
        public string FilterValue { get; set; }
        public string ChangeProperty { get; set; }
        public string Value { get; set; }
    }
}
