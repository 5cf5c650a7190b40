/*
 * Declares the callback signatures for the people counter, with bool returns and the one bool
 * parameter marshalled as one-byte values so these delegates can cross into or out of unmanaged
 * code.
 */
using System;
using System.Runtime.InteropServices;

namespace PeopleCounterService
{
  /// <summary>
  /// The date comes as a boxed ValueType passed by reference, so the callee can swap in a different
  /// boxed value, which the caller then sees.
  /// </summary>
  public delegate string GetDayStatistics(ref ValueType currentDate, [MarshalAs(UnmanagedType.U1)] bool outgoing);

  [Serializable]
  [return: MarshalAs(UnmanagedType.U1)]
  public delegate bool UpdateCounterDelegate(int counter, int counterOut);

  [Serializable]
  [return: MarshalAs(UnmanagedType.U1)]
  public delegate bool UpdateVideoDelegate(byte[] pixels, int width, int height);

  [Serializable]
  [return: MarshalAs(UnmanagedType.U1)]
  public delegate bool UpdateNumberOfSamplesDelegate(int people1, int people2);

  [Serializable]
  public delegate void CollectStatisticsDelegate(int numberOfPeopleAtOnce);

  [Serializable]
  public delegate void UpdateStatisticsWithLastFlowDelegate(int numberOfPeople);

  [Serializable]
  [return: MarshalAs(UnmanagedType.U1)]
  public delegate bool ApplyStatisticsDelegate();

  [Serializable]
  public delegate void ClearStatisticsDelegate();

  [Serializable]
  public delegate void StopStatisticsCollectingDelegate();

  [Serializable]
  [return: MarshalAs(UnmanagedType.U1)]
  public delegate bool SaveSensitivityDelegate();

  [Serializable]
  public delegate void RestoreDefaultsDelegate();

  /// <summary>
  /// Results come back through the four ref doubles rather than a return value, so callers must
  /// supply variables for all four.
  /// </summary>
  [Serializable]
  public delegate void GetSensitivityDelegate(ref double mean1, ref double mean2, ref double sigma1, ref double sigma2);

  [Serializable]
  public delegate byte[] GetCurrentCameraImageDelegate(int width, int height);
}
