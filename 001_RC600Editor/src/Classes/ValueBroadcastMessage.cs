/*
 * Bundles an RcValue with a memory name and a broadcast key, and sends that bundle as the Value of
 * a ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace RC600_Editor.Classes
{
    #region Broadcast Value Message
    public class ValueBroadcastMessagePayload
    {
        public RcValue Sender { get; set; }
        public string BroadcastKey { get; set; }
        public string MemoryName { get; set; }

        /// <summary>
        /// The constructor takes memoryName before broadcastKey, the reverse of the property order,
        /// so positional callers must follow this signature.
        /// </summary>
        public ValueBroadcastMessagePayload(RcValue sender, string memoryName, string broadcastKey)
        {
            Sender = sender;
            MemoryName = memoryName;
            BroadcastKey = broadcastKey;
        }
    }

    public class ValueBroadcastMessage : ValueChangedMessage<ValueBroadcastMessagePayload>
    {
        public ValueBroadcastMessage(ValueBroadcastMessagePayload message) : base(message)
        {
        }
    }
    #endregion
}
