/*
 * Obsolete with error set to true, so any reference to this enum fails to compile.
 */
using System;

namespace MireRa.CommonUtils
{
    [Obsolete("已经作废此类，请使用HttpHelper类", true)]
    public enum AdressEnum
    {
        EbooK,
        QueryEbookStatus
    }
}
