/*
 * Derives a SecurityIdentifier from a name. The name is lowercased, encoded as UTF-16, hashed with
 * SHA-1, and each 4-byte group of the hash is appended as a decimal sub-authority after the prefix
 * held in s_apppoolStringSid. The 20-byte hash gives five sub-authorities.
 */
using System;
using System.Security.Principal;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;

namespace SecurityIds
{
    static class SidGenerator
    {
        const string s_apppoolStringSid = "S-1-5-82";
        /// <summary>
        /// Little-endian packing with b1 as the lowest byte, so bytes 01 02 03 04 give 0x04030201,
        /// which is 67305985. A high b4 makes the int sum negative, but the cast to uint in the
        /// default unchecked context keeps the correct bits.
        /// </summary>
        static uint MAKELONG(byte b1, byte b2, byte b3, byte b4)
        {
            return (uint)(b1 + (b2 << 8) + (b3 << 16) + (b4 << 24));
        }

        internal static SecurityIdentifier CreateFromName(string name)
        {
            // Invariant lowercasing makes names that differ only in case produce the same SID.
            string lowerCase = name.ToLowerInvariant();
            byte[] buffer = Encoding.Unicode.GetBytes(lowerCase);
            byte[] hash;
            using (SHA1CryptoServiceProvider cso = new SHA1CryptoServiceProvider())
            {
                hash = cso.ComputeHash(buffer);
            }

            // Integer division drops any trailing bytes, though a SHA-1 hash has none: 20 / 4 is
            // 5.
            uint[] ulArray = new uint[(hash.Length / 4)];
            for (int i = 0; i < ulArray.Length; ++i)
            {
                int offset = i * 4;
                ulArray[i] = MAKELONG(hash[offset], hash[offset + 1], hash[offset + 2], hash[offset + 3]);
            }
            StringBuilder sb = new StringBuilder(s_apppoolStringSid);
            foreach (var item in ulArray)
            {
                sb.Append("-");
                sb.Append(item.ToString(CultureInfo.InvariantCulture));
            }
            return new SecurityIdentifier(sb.ToString());
        }
    }
}
