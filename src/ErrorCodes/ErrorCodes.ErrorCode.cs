/*
 * Named error codes whose names repeat their numeric values, so casting an int code gives the
 * matching member.
 */
namespace ErrorCodes {
    internal enum ErrorCode : int {
        Code2 = 2,
        Code3 = 3,
        Code5 = 5,
        Code6 = 6,
        Code15 = 15,
        Code18 = 18,
        Code21 = 21,
        Code32 = 32,
        Code80 = 80,
        Code87 = 87,
        Code123 = 123,
        Code161 = 161,
        Code183 = 183,
        Code206 = 206,
        Code995 = 995,
        Code1168 = 1168,
    }
}
