/*
 * Declares the shared contracts for data exchange and progress reporting: a status code for
 * data-exchange calls, callback delegate types for report completion, sending and progress, an
 * interface for reading and writing dimensioned byte buffers, and interfaces for a cancellable
 * Windows Forms wait window.
 */
using System;

namespace PeopleCounterFunctions
{
    /// <summary>
    /// Detailed outcome that IDataShared calls pass back through their ref status parameter, beside
    /// their bool result.
    /// </summary>
    public enum DataSharedStatus
    {
        OperationSuccess,
        OperationFailed,
        ArrayTooSmall,
        ArrayTooBig,
        DataLockTimeout,
        DimIncorrect
    };

    public delegate void ReportCompleteDelegate(int numberOfPeople , int numberOfPeopleOut);
    public delegate void ReportSendingCompleteDelegate();
    public delegate void SetReportDelegate(string report, int totalSize);
    public delegate void SetReportDelegateMulticam(string report, int totalSize, int entranceIndex);
    public delegate void UpdateReportProgressDelegate(int percentComplete);


    /// <summary>
    /// Data moves as one or two byte buffers described by a dims array and an element size; Read
    /// takes the buffers by value, so the caller must allocate them, and the element size comes
    /// back by ref.
    /// </summary>
    public interface IDataShared : IDisposable
    {
        bool Write(byte[] data1, byte[] data2, UInt32[] dims, byte elementSize, ref DataSharedStatus status);
        bool Write(byte[] data, UInt32[] dims, byte elementSize, ref DataSharedStatus status);
        bool Read(byte[] data1, byte[] data2, UInt32[] dims, ref byte elementSize, ref DataSharedStatus status);
        bool Read(byte[] data, UInt32[] dims, ref byte elementSize, ref DataSharedStatus status);
        UInt32[] GetMatrixSizes(ref DataSharedStatus status);
        byte GetElementSize(ref DataSharedStatus status);
        bool IsDataNew(ref DataSharedStatus status);
        int GetMaxDataSize();
    }
    public interface IWaitClient
    {
        void SetPercentage(int percent);
        void SetLabelText(string text);
        bool GetIsStopWorking();
    }
    /// <summary>
    /// Adds calls to show, hide, close and parent the window, and to show or hide its cancel
    /// button, to the progress-text and stop-query calls of IWaitClient.
    /// </summary>
    public interface IWaitForm : IWaitClient
    {
        void ShowWaitForm();
        void HideWaitForm();
        void SetMdiParent(System.Windows.Forms.Form _form);
        void CloseWaitForm();
        void SetCancelButtonVisible(bool _visible);
    }
}
