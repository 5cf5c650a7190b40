/*
 * Shares byte arrays through a mapped memory view whose header and payload are guarded by a mutex.
 * The read and write calls forward to fuller overloads, and disposal releases the view, the handle
 * and the mutex.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace PeopleCounterFunctions
{
	public sealed partial class FileMap : IDataShared, IDisposable
	{
		private int maxDataSize;
		private int internalDataSize;
		private string name;
		private long fileHND;
		private long shMem;
		private Mutex mutex;
		private byte lastDataIndex;
		private void ReleaseOnDispose()
		{
			UnmapWhenUnused();
			DeleteNativeMemory();
		}
		private void ReleaseOnFinalize()
		{
			DeleteNativeMemory();
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Write(byte[] data, uint[] dims, byte elementSize, ref DataSharedStatus status)
		{
			return Write(data, null, dims, elementSize, ref status);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Read(byte[] data, uint[] dims, ref byte elementSize, ref DataSharedStatus status)
		{
			return Read(data, null, dims, ref elementSize, ref status);
		}
		public unsafe byte GetElementSize(ref DataSharedStatus status)
		{
			// Waits at most one second for the lock; on timeout the status is DataLockTimeout and
			// 0 is returned.
			if (mutex.WaitOne(1000, false))
			{
				try
				{
					byte* ptr;
					try
					{
						ptr = (byte*)shMem;
						// Byte 1 holds the dimension count, and the element size follows that many
						// four-byte entries from offset 2, so with 3 dimensions it is read at
						// offset 14.
						byte count = ptr[1];
						status = DataSharedStatus.OperationSuccess;
						return ptr[count * 4 + 2];
					}
					catch (Exception)
					{
						status = DataSharedStatus.OperationFailed;
						return 0;
					}
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}
			status = DataSharedStatus.DataLockTimeout;
			return 0;
		}
		public int GetMaxDataSize()
		{
			return maxDataSize;
		}
		private int GetTotalMapSize()
		{
			return maxDataSize + internalDataSize;
		}
		private unsafe void DeleteNativeMemory()
		{
			if (shMem != 0)
			{
				Module1.UnmapViewOfFile((int)shMem);
			}
			// Each field is cleared after release, so a repeated call releases nothing twice.
			shMem = 0;
			if (fileHND != 0)
			{
				Module1.CloseHandle((int)fileHND);
			}
			fileHND = 0;
			if (mutex != null)
			{
				mutex.Dispose();
			}
			mutex = null;
		}
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseOnDispose();
			}
			else
			{
				// The finalizer path skips UnmapWhenUnused and only releases native resources.
				ReleaseOnFinalize();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
