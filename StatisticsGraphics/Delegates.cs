/*
 * Declares delegate signatures for callbacks that pass filter selections as untyped ArrayLists, a
 * folder, a description, a data-source type, start and finish bounds, and a pointer-based file
 * lookup.
 */
using System;
using System.Collections;

/// <summary>
/// Uses raw sbyte pointers, so the project must be compiled with unsafe code enabled.
/// </summary>
public unsafe delegate sbyte* GetFile(sbyte* filename);

public delegate void SaveDataLocationDelegate(PeopleCounterFunctions.OfficeSettings.DataAccessType sourceType);

public delegate void SetNewDescription(string description);

/// <summary>
/// ValueType parameters accept any boxed struct, so the compiler does not check that both bounds
/// share a type.
/// </summary>
public delegate void SetTimeBounds(ValueType start, ValueType finish);

public delegate void UpdateDays(ArrayList daysCheck);

public delegate void UpdateDows(ArrayList dowsCheck);

public delegate void UpdateHeights(ArrayList heightsCheck);

public delegate void UpdateHours(ArrayList hoursCheck);

public delegate void UpdateMonths(ArrayList monthsCheck);

public delegate void UpdateValues(string folder);

public delegate void UpdateYears(ArrayList yearsCheck);
