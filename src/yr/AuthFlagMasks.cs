/*
 * Tests single bits of a uint holding a set of authentication flags: each method masks the value
 * with one constant, so the other bits never change the answer.
 */
namespace yr
{
    /// <summary>
    /// The authentication schemes of the metabase's AuthFlags value, one bit each.
    /// </summary>
    internal static class AuthFlagMasks
    {
        private const uint Anonymous = 0x01;
        private const uint Basic = 0x02;
        private const uint Ntlm = 0x04;
        private const uint Md5 = 0x10;
        private const uint Passport = 0x40;

        /// <summary>
        /// For example, flags 0x05 has the 0x01 and 0x04 bits set, so the anonymous and NTLM checks
        /// return true and the basic check returns false.
        /// </summary>
        internal static bool IsAnonymousAuthenticationEnabled(uint flags)
        {
            return (flags & Anonymous) != 0;
        }

        internal static bool IsBasicAuthenticationEnabled(uint flags)
        {
            return (flags & Basic) != 0;
        }

        internal static bool IsNTAuthenticationEnabled(uint flags)
        {
            return (flags & Ntlm) != 0;
        }

        internal static bool IsMD5AuthenticationEnabled(uint flags)
        {
            return (flags & Md5) != 0;
        }

        internal static bool IsPassportAuthenticationEnabled(uint flags)
        {
            return (flags & Passport) != 0;
        }
    }
}
