namespace AllShare.SMP.MessageQueue
{
    /// <summary>
    /// Define basic behavior of message queue
    /// </summary>
    public abstract class ISMPMessage
    {
        /// <summary>
        /// Execute action
        /// </summary>
        public abstract void Execute();
    }
}
