/*
 * Plays a SharpMod module through an FMOD stream. PlayStart creates and starts a stream, and on
 * each request its callback pulls rendered bytes from Player into the native buffer. PlayStop
 * stops and closes the stream. Player must be set before playback starts.
 */
using SharpMod;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ralrator
{
	public class FmodModuleStreamPlayer : IRenderer
	{

		[DllImport("SimpleDLL.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern UInt32 DllFunctionPointer(UInt32 i, [MarshalAs(UnmanagedType.FunctionPtr)]StreamCallback callback);

		[DllImport("fmod.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern UInt32 FSOUND_Stream_Create(StreamCallback callback, Int32 lengthBytes, UInt32 mode, Int32 samplerate, UInt32 userDataPointer);

		[DllImport("fmod.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern Int32 FSOUND_Stream_Play(Int32 channel, UInt32 streamPtr);

		[DllImport("fmod.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern Byte FSOUND_Stream_SetEndCallback(UInt32 streamPtr, StreamCallback callback, UInt32 userDataPtr);


		[DllImport("fmod.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern Byte FSOUND_Stream_Stop(UInt32 streamPtr);
		[DllImport("fmod.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern Byte FSOUND_Stream_Close(UInt32 streamPtr);

		StreamCallback callback;
		private int thingy = 12345;

		public FmodModuleStreamPlayer()
		{
			// The delegate is kept in a field so it stays alive while native code holds its
			// function pointer; a collected delegate would leave FMOD calling freed code.
			callback = new StreamCallback(this.StreamCallback);
		}

		public byte StreamCallback(uint streamPointer, UInt32 bufferPtr, int bufferLength, UInt32 userDataPtr)
		{

			_buffer = new byte[bufferLength];

			unsafe
			{
				byte* bPtr = (byte*)bufferPtr;
				// When the player is stopped or returns no bytes, the native buffer is left as
				// FMOD passed it.
				if (Player.IsPlaying && Player.GetBytes(_buffer, bufferLength) > 0)
				{
					
					for (int i = 0; i < bufferLength; i++)
					{

						*bPtr = _buffer[i];
						bPtr++;
					}
				}

			}
			// Returns 1 on every call, whether or not bytes were copied.
			return 1;

		}




		public void Init()
		{

		}

		byte[] _buffer;
		private UInt32 mStream=0;

		public void PlayStart()
		{
			// A stream from an earlier PlayStart is stopped and closed first.
			PlayStop();
			mStream = FSOUND_Stream_Create(callback, 32768, 0x4136, 44100, 12345);
			FSOUND_Stream_SetEndCallback(mStream, callback, 12345);
			try
			{
				FSOUND_Stream_Play(11, mStream);
			}
			catch (Exception ex)
			{
				LoggingServer.log(ex.ToString());

			}
			
		}

		public void PlayStop()
		{
			// The zero check and the reset make a second call, or a call before PlayStart, do
			// nothing.
			if (mStream != 0)
			{

				FSOUND_Stream_Stop(mStream);

				FSOUND_Stream_Close(mStream);
				mStream = 0;
			}
		}


		public SharpMod.ModulePlayer Player { get; set; }
	}
}
