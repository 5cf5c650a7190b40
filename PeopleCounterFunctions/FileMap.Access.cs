using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace PeopleCounterFunctions
{
	/// <summary>
	/// Named shared memory: a file of the given name in the temporary folder, mapped by every
	/// process that opens the same name. Layout: byte 0 is 1 while written data is unread, byte 1
	/// the number k of dims, k 4-byte dims from byte 2, the element size at 2+4k, the data after it.
	/// </summary>
	public sealed partial class FileMap
	{
		public FileMap(string _name, int _maxDataSize)
		{
			name = _name;
			maxDataSize = _maxDataSize;
			internalDataSize = 3 + 4 * byte.MaxValue;
			mutex = new Mutex(false, name + "Mutex");
			fileHND = Module1.CreateFileMapping(Path.Combine(Path.GetTempPath(), name), GetTotalMapSize());
			shMem = Module1.MapViewOfFile((int)fileHND);
		}

		~FileMap()
		{
			Dispose(false);
		}

		// a read or write on another thread leaves the view before it is unmapped
		private void UnmapWhenUnused()
		{
			if (shMem != 0 && mutex.WaitOne(1000, false))
			{
				Module1.UnmapViewOfFile((int)shMem);
				shMem = 0;
				mutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Takes the given mutex and returns the view, or null, with the status set and the mutex
		/// released, when the mutex is not had within a second or the map has no view.
		/// </summary>
		private unsafe byte* Enter(Mutex held, ref DataSharedStatus status)
		{
			if (!held.WaitOne(1000, false))
			{
				status = DataSharedStatus.DataLockTimeout;
				return null;
			}
			if (shMem == 0)
			{
				held.ReleaseMutex();
				status = DataSharedStatus.OperationFailed;
				return null;
			}
			return (byte*)shMem;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Write(byte[] data1, byte[] data2, uint[] dims, byte elementSize, ref DataSharedStatus status)
		{
			long size = elementSize;
			foreach (uint dim in dims)
				size *= dim;
			int length = data1.Length + (data2 == null ? 0 : data2.Length);
			if (dims.Length > byte.MaxValue)
			{
				status = DataSharedStatus.DimIncorrect;
				return false;
			}
			if (length != size || size > maxDataSize)
			{
				status = length < size ? DataSharedStatus.ArrayTooSmall : DataSharedStatus.ArrayTooBig;
				return false;
			}
			Mutex held = mutex;
			byte* ptr = Enter(held, ref status);
			if (ptr == null)
				return false;
			try
			{
				ptr[1] = (byte)dims.Length;
				for (int i = 0; i < dims.Length; i++)
					*(uint*)(ptr + 2 + 4 * i) = dims[i];
				ptr[2 + 4 * dims.Length] = elementSize;
				Marshal.Copy(data1, 0, (IntPtr)(ptr + 3 + 4 * dims.Length), data1.Length);
				if (data2 != null)
					Marshal.Copy(data2, 0, (IntPtr)(ptr + 3 + 4 * dims.Length + data1.Length), data2.Length);
				ptr[0] = 1;
				status = DataSharedStatus.OperationSuccess;
				return true;
			}
			finally
			{
				held.ReleaseMutex();
			}
		}

		/// <summary>
		/// Fills dims and elementSize from the map; the data only when the arrays hold exactly its
		/// size, which marks it read.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Read(byte[] data1, byte[] data2, uint[] dims, ref byte elementSize, ref DataSharedStatus status)
		{
			Mutex held = mutex;
			byte* ptr = Enter(held, ref status);
			if (ptr == null)
				return false;
			try
			{
				int count = ptr[1];
				if (dims.Length != count)
				{
					status = DataSharedStatus.DimIncorrect;
					return false;
				}
				elementSize = ptr[2 + 4 * count];
				long size = elementSize;
				for (int i = 0; i < count; i++)
				{
					dims[i] = *(uint*)(ptr + 2 + 4 * i);
					size *= dims[i];
				}
				int length = data1.Length + (data2 == null ? 0 : data2.Length);
				if (length != size)
				{
					status = length < size ? DataSharedStatus.ArrayTooSmall : DataSharedStatus.ArrayTooBig;
					return false;
				}
				Marshal.Copy((IntPtr)(ptr + 3 + 4 * count), data1, 0, data1.Length);
				if (data2 != null)
					Marshal.Copy((IntPtr)(ptr + 3 + 4 * count + data1.Length), data2, 0, data2.Length);
				ptr[0] = 0;
				status = DataSharedStatus.OperationSuccess;
				return true;
			}
			finally
			{
				held.ReleaseMutex();
			}
		}

		public unsafe uint[] GetMatrixSizes(ref DataSharedStatus status)
		{
			Mutex held = mutex;
			byte* ptr = Enter(held, ref status);
			if (ptr == null)
				return null;
			try
			{
				uint[] dims = new uint[ptr[1]];
				for (int i = 0; i < dims.Length; i++)
					dims[i] = *(uint*)(ptr + 2 + 4 * i);
				status = DataSharedStatus.OperationSuccess;
				return dims;
			}
			finally
			{
				held.ReleaseMutex();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsDataNew(ref DataSharedStatus status)
		{
			Mutex held = mutex;
			byte* ptr = Enter(held, ref status);
			if (ptr == null)
				return false;
			try
			{
				status = DataSharedStatus.OperationSuccess;
				return ptr[0] != 0;
			}
			finally
			{
				held.ReleaseMutex();
			}
		}
	}
}
