/*
 * Carries the RcFile for a selected memory location as the Value of a ValueChangedMessage; it is
 * wrapped in a payload object, so receivers read it through Value.Location.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace RC600_Editor.Classes
{
    #region SelectedMemoryLocationChanged
    public class SelectedMemoryLocationChangedMessagePayload
    {
        public RcFile Location { get; set; }

        public SelectedMemoryLocationChangedMessagePayload(RcFile location)
        {
            Location = location;
        }
    }

    public class SelectedMemoryLocationChangedMessage : ValueChangedMessage<SelectedMemoryLocationChangedMessagePayload>
    {
        public SelectedMemoryLocationChangedMessage(SelectedMemoryLocationChangedMessagePayload message) : base(message)
        {
        }
    }
    #endregion
}
