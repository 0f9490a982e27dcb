/*
 * Exposes two native functions from an unmanaged library, using the C calling convention and
 * Unicode strings, for setting a plugin directory with a version and reading float data for a
 * module.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Garlalor.Plugins.Unreal.Base
{
    internal static class UnrealInterfaceGen_Direct
    {
        [DllImport("GarlalorEngine.Plugins.Unreal.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void SetUnrealPluginDir([MarshalAs(UnmanagedType.LPWStr)] string pPath, int pVersion);

        /// <summary>
        /// The caller supplies the float array, passed as a C-style array pointer, and the native
        /// call returns a length through pLength.
        /// </summary>
        [DllImport("GarlalorEngine.Plugins.Unreal.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void GetUnrealResyncData(uint pModule, [MarshalAs(UnmanagedType.LPArray)] float[] pData, out int pLength);

    }
}
