/*
 * Follows the field order of the Win32 PROFILEINFO structure, with strings marshalled as LPTStr.
 * dwSize must hold this struct's marshalled size before it is passed, and hProfile receives the
 * handle the call returns.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace VELTETOR.Enterprise.Security
{
    public struct ProfileInfo
    {
        public int dwSize;
        public int dwFlags;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpUserName;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpProfilePath;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpDefaultPath;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpServerName;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpPolicyPath;
        public nint hProfile;
    }
}
