/*
 * A JSON path in Attribute and the text written there.
 */
namespace TimberFrame.DashboardCode.TokenCreators.Models
{
    public class FrameToken
    {
        public string Attribute { get; set; }
        public string Value { get; set; }
    }
}
