/*
 * Declares the firstChangeUSN setting through LongValidator, passing true and "dirPath" to its
 * base.
 */
using Validation2;

namespace Journal
{
    internal class FirstChangeUsnSetting : LongValidator
    {
        internal const string FirstChangeUsnName = "firstChangeUSN";

        public FirstChangeUsnSetting() : base(FirstChangeUsnName, true, "dirPath")
        {
        }
    }
}
