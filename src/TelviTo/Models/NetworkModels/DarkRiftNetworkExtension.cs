/*
 * Extension that turns a raw ushort into a MessageTag with an unchecked enum cast.
 */
namespace TelviTo.Models.NetworkModels
{
    public static class DarkRiftNetworkExtension
    {
        public static MessageTag ToMessageTag(this ushort value)
        {
            // No range check is made, so a number outside MessageTag's defined members still
            // yields a value of that enum type.
            return (MessageTag)value;
        }
    }
}
