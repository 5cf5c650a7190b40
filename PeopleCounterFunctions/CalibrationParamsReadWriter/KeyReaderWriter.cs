/*
 * Stores per-camera calibration floats in cells of a Guardant hardware key. Each parameter name
 * maps to a KeyField that holds a base cell, a password and an XOR mask. Reads and writes treat
 * the float's 32 bits as a uint, XOR them with that mask, and pass them to GrdRead or GrdWrite. A
 * failed key call throws an ApplicationException with a localized message. EndReadWriting calls
 * GrdLogout on the handle, so it belongs after the last read or write.
 */
using System;
using System.Collections.Generic;

namespace CalibrationParamsReadWriter
{
    class KeyReaderWriter : ReaderWriter, IDisposable
    {
        private unsafe void* hGrd;
        private bool isOld;
        private readonly Dictionary<string, KeyField> fieldParams;

        public unsafe KeyReaderWriter(void* _hGrd, bool isOldKey)
        {
            fieldParams = new Dictionary<string,KeyField>();
            hGrd = _hGrd;         
            // With an old key every base cell moves up by 8, so the three fields sit in cells 8–10
            // instead of 0–2.
            fieldParams.Add("MinObjFlow", new KeyField(((isOldKey? 1:0)*8), 1411930542u, 2661015607u));
            fieldParams.Add("AbsMinObjFlow", new KeyField(((isOldKey ? 1 : 0) * 8)+1, 129960609u, 146149104u));
            fieldParams.Add("MaxObjFlow", new KeyField(((isOldKey ? 1 : 0) * 8) + 2, 2126935759u, 1029713319u));
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Each camera has one cell per field after the three cells of the previous camera; the
        /// stored bits are the float's bits masked with the field's crypt value.
        /// </summary>
        public override unsafe float ReadFloatParam(string paramName, int cameraIndex)
        {
            // An unknown name makes the dictionary indexer throw KeyNotFoundException.
            KeyField field = fieldParams[paramName];
            uint bits;
            // The stride is the number of fields. For example, MaxObjFlow on an old key for camera
            // 2 uses cell 10 + 2 * 3 = 16.
            if (Guardant.GrdApi.GrdRead(hGrd, field.fieldId + cameraIndex * fieldParams.Count, field.password, &bits) != Guardant.GrdApi.GrdE_OK)
                throw new ApplicationException(PeopleCounterFunctions.ResourcesDepository.GetString("CheckUSBKEY"));
            // XOR with the same mask that WriteFloatParam applied restores the float's original
            // bits.
            bits ^= field.crypt;
            return *(float*)&bits;
        }

        public override unsafe void WriteFloatParam(string paramName, int cameraIndex, float paramValue)
        {
            KeyField field = fieldParams[paramName];
            uint bits = *(uint*)&paramValue ^ field.crypt;
            if (Guardant.GrdApi.GrdWrite(hGrd, field.fieldId + cameraIndex * fieldParams.Count, field.password, bits) != Guardant.GrdApi.GrdE_OK)
                throw new ApplicationException(PeopleCounterFunctions.ResourcesDepository.GetString("CheckUSBKEY"));
        }

        public override unsafe void EndReadWriting()
        {
            Wrapper.GrdLogout(hGrd, 0);
        }

        protected virtual void Dispose(bool f)
        {
            if (f)
            {
                this.ReleaseResources();
                return;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
