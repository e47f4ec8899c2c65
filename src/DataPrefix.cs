/*
 * Holds four named one-byte constants for other code to compare against.
 */
using System;

namespace eDummy.Common
{
    public static class DataPrefix
    {
        public const byte First = 0x00;
        public const byte Object = 0x01;
        public const byte Stream = 0x02;
        public const byte Other = 0xFF;
    }
}
