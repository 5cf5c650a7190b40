using System;
using System.Runtime.InteropServices;

namespace PeopleCounterFunctions
{
    public static class CvtFunctions
    {
        public static string[] ConvertArrayToArrayOfStrings(object[] array)
        {
            return Array.ConvertAll(array, item => item.ToString());
        }

        /// <summary>
        /// An ANSI copy on the C heap; the caller releases it with the C runtime's free.
        /// </summary>
        public static unsafe sbyte* ConvertToCharArray(string text)
        {
            return (sbyte*)Marshal.StringToHGlobalAnsi(text);
        }
    }
}
