#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;

namespace AllShare.Media.DirectShow.MediaPlayers
{
	/// <summary>
	/// FilFileStreamFilter 콜백 함수들.
	/// </summary>
	public class FunFileStreamFilterFunction
	{
		public FunFileStreamFilterFunction ()
		{
		}

		/// <summary>
		/// The calling convention must match the native caller, or the stack is unbalanced on
		/// return. A delegate handed to native code must stay referenced for as long as native code
		/// may call it, or the garbage collector can reclaim it.
		/// </summary>
		[UnmanagedFunctionPointerAttribute (CallingConvention.Cdecl)]
		public delegate int FUN_DURATION_CALLBACK (out long AvailableTime, IntPtr ptr);

		[UnmanagedFunctionPointerAttribute (CallingConvention.Cdecl)]
		public delegate int FUN_DURATION_CALLBACK2 (long AvailableTime1, long AvailableTime2, IntPtr ptr);

		[UnmanagedFunctionPointerAttribute (CallingConvention.Cdecl)]
		public delegate int FUN_SETDOWNPOS_CALLBACK (ulong SeekOffset, IntPtr ptr);

		[UnmanagedFunctionPointerAttribute (CallingConvention.Cdecl)]
		public delegate int FUN_FILELENGTH_CALLBACK (ulong pqwDown, ulong pqwTotal, IntPtr ptr);
	}
}
#pragma warning restore 1591
