/*
 * Pairs an RcValueSectionGroup with an RcValueSection and carries the pair as the Value of a
 * ValueChangedMessage for messenger delivery.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace RC600_Editor.Classes
{
    #region Broadcast Value Section Changed Message
    public class ValueSectionChangedMessagePayload
    {
        public RcValueSectionGroup SectionGroup { get; set; }
        public RcValueSection Section { get; set; }

        /// <summary>
        /// Neither argument is checked, so a receiver may read either property as null.
        /// </summary>
        public ValueSectionChangedMessagePayload(RcValueSectionGroup sectionGroup, RcValueSection section)
        {
            SectionGroup = sectionGroup;
            Section = section;
        }
    }

    public class ValueSectionChangedMessage : ValueChangedMessage<ValueSectionChangedMessagePayload>
    {
        public ValueSectionChangedMessage(ValueSectionChangedMessagePayload message) : base(message)
        {
        }
    }
    #endregion
}
