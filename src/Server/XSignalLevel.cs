/*
 * Signal quality levels as integers, 0 for disconnected up to 4 for high.
 */
namespace Server
{
    public class XSignalLevel
    {
        public const int DISCONNECTED = 0;
        public const int MODEM_1991 = 1;
        public const int LOW = 2;
        public const int MID = 3;
        public const int HIGH = 4;
    }
}
