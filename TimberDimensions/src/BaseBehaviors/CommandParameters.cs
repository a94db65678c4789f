namespace TimberDimensions.Framework.BaseBehaviors
{
    /// <summary>
    /// Holds a command parameter together with the event arguments.
    /// </summary>
    public class CommandParameters
    {
        /// <summary>
        /// Lets a single command argument carry both the bound parameter and the raw event
        /// arguments.
        /// </summary>
        public object Parameter { get; set; }
        public object EventArgs { get; set; }
    }
}
