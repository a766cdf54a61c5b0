/*
 * Helpers for a string and a Role: one recognizes the four fixed test account names from
 * NetworkConstants, the other swaps between the two player roles.
 */
namespace TelviTo.Models.NetworkModels.Enums
{
    public static class CommonExtension
    {
        public static bool IsUsernameForTesting(this string username)
        {
            // Constant patterns use ordinal string equality, so a name differing only in case does
            // not match, and null returns false.
            return username is NetworkConstants.TEST_USER1 or NetworkConstants.TEST_USER2 or NetworkConstants.TEST_WATCHER or NetworkConstants.TEST_WATCHER2;
        }
        
        public static Role Opposite(this Role role)
        {
            // Any role other than Player1 or Player2, None included, maps to None.
            return role switch
            {
                Role.Player1 => Role.Player2,
                Role.Player2 => Role.Player1,
                _ => Role.None,
            };
        }
    }
}
