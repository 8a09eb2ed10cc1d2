namespace HResultCodes
{
    internal static class HResultConverter
    {
        public static int ToHResult(ErrorCodes.ErrorCode hr)
        {
            // Puts the code into the Win32 facility with the failure bit set. For example, code 5
            // becomes 0x80070005.
            return (int)hr | unchecked((int)0x80070000);
        }
    }
}
