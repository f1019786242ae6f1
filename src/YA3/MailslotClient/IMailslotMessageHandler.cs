namespace SyriFen.YA3.MailslotClient
{
    /// <summary>
    /// Listens on one mailslot and handles the commands other applications send to it.
    /// </summary>
    public interface IMailslotMessageHandler
    {
        /// <summary>
        /// Name of the mailslot the handler listens on.
        /// </summary>
        string MailslotName { get; }

        /// <summary>
        /// Creates the mailslot and starts listening.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Stops listening.
        /// </summary>
        void Shutdown();
    }
}
