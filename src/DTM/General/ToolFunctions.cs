using System.Globalization;
using System.Runtime.InteropServices;

namespace SELBERO.DTM.General
{
    /// <summary>
    /// Byte, word and bit helpers. Words are big-endian: the high part comes first.
    /// </summary>
    [ComVisible(false)]
    public static class ToolFunctions
    {
        /// <summary>
        /// Parses a decimal byte, the form in which the device list stores the id bytes.
        /// </summary>
        public static byte ToByte(string text)
        {
            return byte.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets the bit for any non-zero value and clears it for 0.
        /// </summary>
        public static void PutBit(ref byte target, byte bit, byte value)
        {
            if (value != 0)
            {
                target = (byte)(target | (1 << bit));
            }
            else
            {
                target = (byte)(target & ~(1 << bit));
            }
        }

        /// <summary>
        /// Gives 0 or 1.
        /// </summary>
        public static byte GetBit(byte source, byte bit)
        {
            return (byte)((source >> bit) & 1);
        }

        public static int MakeWord(byte highbyte, byte lowbyte)
        {
            return (highbyte << 8) | lowbyte;
        }

        public static long MakeDWord(int highword, int lowword)
        {
            return ((long)(highword & 0xFFFF) << 16) | (long)(lowword & 0xFFFF);
        }

        public static byte HighByte(int word)
        {
            return (byte)((word >> 8) & 0xFF);
        }

        public static byte LowByte(int word)
        {
            return (byte)(word & 0xFF);
        }

        public static int HighWord(long dword)
        {
            return (int)((dword >> 16) & 0xFFFF);
        }

        public static int LowWord(long dword)
        {
            return (int)(dword & 0xFFFF);
        }
    }
}
