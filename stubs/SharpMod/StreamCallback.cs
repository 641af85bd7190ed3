/*
 * Stand-in for the stream callback type of the FMOD 3 API as SharpMod's renderer uses it; FMOD
 * calls it with stdcall to fill a stream buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace SharpMod
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate byte StreamCallback(uint stream, UInt32 buffer, int length, UInt32 userData);
}
