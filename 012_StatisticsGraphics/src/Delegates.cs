using System;
using System.Collections;

public unsafe delegate sbyte* GetFile(sbyte* filename);

/// <summary>
/// Form1.SaveDataLocation fits this signature; for Shared it rechecks the folder and reopens the
/// location window when no data files exist.
/// </summary>
public delegate void SaveDataLocationDelegate(PeopleCounterFunctions.OfficeSettings.DataAccessType sourceType);

public delegate void SetNewDescription(string str);

public delegate void SetTimeBounds(ValueType p0, ValueType p1);

public delegate void UpdateDays(ArrayList p0);

public delegate void UpdateDows(ArrayList p0);

public delegate void UpdateHeights(ArrayList p0);

public delegate void UpdateHours(ArrayList p0);

public delegate void UpdateMonths(ArrayList p0);

public delegate void UpdateValues(string p0);

public delegate void UpdateYears(ArrayList p0);
