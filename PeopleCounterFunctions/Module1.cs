using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// The library's module-level functions, called by its classes.
/// </summary>
internal static unsafe class Module1
{
	internal static double fabs(double value)
	{
		return Math.Abs(value);
	}

	/// <summary>
	/// Video files are named after their start time, so name order puts the oldest first.
	/// </summary>
	internal static void SortVideoFiles(string[] files)
	{
		Array.Sort(files, StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// A MemberFilter: true when the member's name is one of the criteria.
	/// </summary>
	internal static bool Filter(MemberInfo member, object criteria)
	{
		return Array.IndexOf((object[])criteria, member.Name) != -1;
	}

	internal static int GrdCloseHandle(void* hGrd)
	{
		return Guardant.GrdApi.GrdCloseHandle(hGrd);
	}

	internal static int GrdCleanup()
	{
		return Guardant.GrdApi.GrdCleanup();
	}

	// The kernel32 file mapping calls of FileMap, over a memory-mapped file: handles are numbers
	// kept here, a view is known by its address.
	static readonly Dictionary<int, MemoryMappedFile> mappings = new Dictionary<int, MemoryMappedFile>();
	static readonly Dictionary<int, MemoryMappedViewAccessor> views = new Dictionary<int, MemoryMappedViewAccessor>();
	static int lastHandle;

	internal static int CreateFileMapping(string path, long size)
	{
		FileInfo file = new FileInfo(path);
		MemoryMappedFile mapping = MemoryMappedFile.CreateFromFile(path, FileMode.OpenOrCreate, null, Math.Max(size, file.Exists ? file.Length : 0));
		lock (mappings)
		{
			mappings[++lastHandle] = mapping;
			return lastHandle;
		}
	}

	internal static long MapViewOfFile(int fileHandle)
	{
		MemoryMappedViewAccessor view;
		lock (mappings)
			view = mappings[fileHandle].CreateViewAccessor();
		byte* address = null;
		view.SafeMemoryMappedViewHandle.AcquirePointer(ref address);
		lock (mappings)
			views[(int)address] = view;
		return (long)address;
	}

	internal static int UnmapViewOfFile(int address)
	{
		MemoryMappedViewAccessor view;
		lock (mappings)
		{
			if (!views.TryGetValue(address, out view))
				return 0;
			views.Remove(address);
		}
		view.SafeMemoryMappedViewHandle.ReleasePointer();
		view.Dispose();
		return 1;
	}

	internal static int CloseHandle(int handle)
	{
		MemoryMappedFile mapping;
		lock (mappings)
		{
			if (!mappings.TryGetValue(handle, out mapping))
				return 0;
			mappings.Remove(handle);
		}
		mapping.Dispose();
		return 1;
	}
}

namespace CalibrationParamsReadWriter
{
	internal static unsafe class Wrapper
	{
		internal static int GrdLogout(void* hGrd, int mode)
		{
			return Guardant.GrdApi.GrdLogout(hGrd, mode);
		}
	}
}

/// <summary>
/// The counting engine's model parameters, filled by Utilities.LoadPCountParameters.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct PCountModelParams
{
	public float OFPointStep, OFWinSize, OFVectorThresholdMin, OFVectorThresholdMax;
	public float MinObjFlow, AbsMinObjFlow, MaxObjFlow;
	public float YOffset1, YOffset2, XOffset1, XOffset2;
	public float MotionThreshold, Width, Height;
	public fixed bool IgnorableCells[1000];
}

/// <summary>
/// The report files of one tag as a native list: FileStructUnmanaged is seen through
/// FileListUnmanaged.
/// </summary>
internal struct FileStructUnmanaged
{
}

internal unsafe struct FileListUnmanaged
{
	public uint datafile_count;
	public DataFileUnmanaged* files;
}

internal unsafe struct DataFileUnmanaged
{
	public char* full_file_name;
}
