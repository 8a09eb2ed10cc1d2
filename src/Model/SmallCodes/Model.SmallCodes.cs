/*
 * EntryKind is stored as a short, so its values Code0 through Code12 take two bytes each, and any
 * new value must stay between -32768 and 32767.
 */
using System.Data.Sql;
using System.Data.SqlClient;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security.Principal;

namespace Model.SmallCodes
{
    internal enum EntryKind : short
    {
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code10 = 10,
        Code11 = 11,
        Code12 = 12
    }
}
