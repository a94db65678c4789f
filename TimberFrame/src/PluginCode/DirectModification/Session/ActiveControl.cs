/*
 * Identifies which of nine control kinds is active; General is zero and so the default.
 */
namespace TimberFrame.PluginCode.DirectModification.Session
{
    public enum ActiveControl
    {
        General,
        Opening,
        Plate,
        Profile,
        Random,
        AnchorLine,
        Detail,
        NailLine,
        Electra
    }
}
