// Stand-in for Android.Util.Log (Mono.Android): the error log (logcat). Here it is standard error,
// one "E/tag: message" entry per call.
using System;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes an error entry under tag.
        /// </summary>
        public static void Error(string tag, string msg)
        {
            Console.Error.WriteLine($"E/{tag}: {msg}");
        }
    }
}
