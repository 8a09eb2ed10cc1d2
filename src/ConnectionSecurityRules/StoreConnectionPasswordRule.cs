/*
 * Serializable string setting storeConnectionStringPassword, built with dbFullSql as its second
 * base argument.
 */
using System;
using si;

namespace ConnectionSecurityRules
{
    [Serializable]
    internal class StoreConnectionPasswordRule : StringSetting
    {
        public StoreConnectionPasswordRule() : base("storeConnectionStringPassword", "dbFullSql") { }
    }
}
