/*
 * Lists finance link choices; MSN comes first, so it is value zero and the default.
 */
using System;

namespace SideBar_v2._0
{
    [Serializable]
    public enum FinanceLink
    {
        MSN,
        Yahoo,
        CNN
    }
}
