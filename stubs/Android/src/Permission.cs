// Stand-in for Android.Content.PM's Permission and ConfigChanges (Mono.Android), the members LanteTor.Droid's
// MainActivity names; the numbers are Android's.
using System;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x0080,
        ScreenSize = 0x0400,
    }
}
