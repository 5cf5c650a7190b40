/*
 * Decides whether the calibration flow limits are kept on the key or in the settings XML.
 * CreateReaderWriter opens the shared handle once. It, CheckKeyEveryHour and
 * WriteDefaultParamsToKey all run IsKeyBeingInserted, which compares GrdCheck with the
 * PreviousKeyState setting. The first time the key is seen, that setting becomes true and each
 * entrance's MinObjFlow, AbsMinObjFlow and MaxObjFlow are moved from the XML to the key. While the
 * setting is true, a missing key throws instead of falling back to the XML.
 */
using System;
using System.Runtime.InteropServices;

using PeopleCounterFunctions;
using CalibrationParamsReadWriter;

namespace CalibrationParamsReadWriter
{
    class KeyField
    {
        public int fieldId;
        public UInt32 password;
        public UInt32 crypt;

        public KeyField(int fieldId, UInt32 password, UInt32 crypt)
        {
            this.fieldId = fieldId;
            this.password = password;
            this.crypt = crypt;
        }
    }
    
    public partial class ReaderWriterCreator
    {
        static private bool isOldKey = false;
        /// <summary>
        /// The first CreateReaderWriter call sets this, and every check and KeyReaderWriter made
        /// here shares it; before that call it is null.
        /// </summary>
        static private unsafe void* hGrd = (void*)0;

        static private unsafe void MoveAllParamsFromFileToKey()   //call after writing 'true' to preferences.xml
        {
            int numberOfInputs = Utilities.GetNumberOfEntrances();
            float val = 0;
            KeyReaderWriter kw = null;
            XMLReaderWriter xw = null;

            kw = new KeyReaderWriter(hGrd, isOldKey);
            xw = new XMLReaderWriter();

            // For 2 entrances this makes six XML reads, six XML clears to 0 and six key writes,
            // taken per value in the order read, clear, write.
            for (int i = 0; i < numberOfInputs; i++)
            {
                //reade file and clear
                val = xw.ReadFloatParamCheckless("MinObjFlow", i);
                xw.WriteFloatParamCheckless("MinObjFlow", i, 0f);    //clear value in XML
                //write to key
                kw.WriteFloatParam("MinObjFlow", i, val);

                val = xw.ReadFloatParamCheckless("AbsMinObjFlow", i);
                xw.WriteFloatParamCheckless("AbsMinObjFlow", i, 0f);
                kw.WriteFloatParam("AbsMinObjFlow", i, val);

                val = xw.ReadFloatParamCheckless("MaxObjFlow", i);
                xw.WriteFloatParamCheckless("MaxObjFlow", i, 0f);
                kw.WriteFloatParam("MaxObjFlow", i, val);
            }
        }

        private static int isInitialized = 0;
    
        [return: MarshalAs(UnmanagedType.I1)]
        static private bool GetPreviousKeyState()
        {
            // The setting is parsed with Convert.ToBoolean, so "true" or "false" in any letter
            // case is accepted, null gives false and any other text throws FormatException.
            bool prevKeyState = Convert.ToBoolean(XmlFunctions.GetXMLParameter("PreviousKeyState"));
            return prevKeyState;
        }

        static private void SetKeyPresentState()
        {
            XmlFunctions.SetXMLParameter("PreviousKeyState", "true");
        }

        [return: MarshalAs(UnmanagedType.I1)]
        static private bool IsKeyBeingInserted()
        {
            bool prevKeyState = GetPreviousKeyState();   //true if previously key was present
            bool resultIsKeyBeingInserted = false;

            int checkKeyRes = CheckKeyPresence();     //1 if key is present

            // There are four cases of (key now, key before): yes/no records the key, moves the
            // values and returns true; yes/yes returns true; no/yes throws; no/no returns false.
            if (checkKeyRes != 0)
            {
                if (prevKeyState == false)    //previous state - no key, new state - key presense. It means, that the key was inserted
                {
                    SetKeyPresentState();      //remeber the key state
                    MoveAllParamsFromFileToKey();   //here we must move all parameters from PharamPtr and file to the Key!
                }
                resultIsKeyBeingInserted = true;
            }
            else
            {
                if (prevKeyState == true)     //key was present, but now it's removed
                {
                    throw new ApplicationException(ResourcesDepository.GetString("CheckUSBKEY"));
                }
                resultIsKeyBeingInserted = false;
            }

            return resultIsKeyBeingInserted;
        }

        /// <summary>
        /// 1 if the key is present, otherwise 0.
        /// </summary>
        static private unsafe int CheckKeyPresence()
        {
            // Any GrdCheck result other than GrdE_OK counts as no key.
            return (Guardant.GrdApi.GrdCheck(hGrd) == Guardant.GrdApi.GrdE_OK) ? 1 : 0;
        }

        /// <summary>
        /// The key's reader-writer when the key is present, otherwise the settings XML's. Throws
        /// ApplicationException(CheckUSBKEY) when a key that was present has been removed.
        /// </summary>
        public static unsafe ReaderWriter CreateReaderWriter()
        {
            if (isInitialized == 0)
            {
                hGrd = Guardant.GrdApi.GrdCreateHandle();
                isInitialized = 1;
            }
            // This call can throw, and the first time the key is seen it moves the XML values to
            // the key before the key reader-writer is returned.
            if (IsKeyBeingInserted())
                return new KeyReaderWriter(hGrd, isOldKey);
            return new XMLReaderWriter();
        }

        public static void CheckKeyEveryHour()
        {
            // Only the side effects are wanted: a newly seen key is recorded and gets the values,
            // or a removed one throws; the result is dropped.
            IsKeyBeingInserted();
        }

        /// <summary>
        /// Returns 1 after writing the fixed values of the three limits for entrance index and
        /// ending the write, or 0 with nothing written when no key is present.
        /// </summary>
        static public unsafe int WriteDefaultParamsToKey(int index)
        {
            KeyReaderWriter kw = null;
            if (IsKeyBeingInserted())
            {
                kw = new KeyReaderWriter(hGrd, isOldKey);
                kw.WriteFloatParam("MinObjFlow", index, 3948.396f);
                kw.WriteFloatParam("AbsMinObjFlow", index, 1000);
                kw.WriteFloatParam("MaxObjFlow", index, 12534);
                kw.EndReadWriting();
                return 1;
            }
            else
                return 0;
        }

        /// <summary>
        /// Call this last: hGrd and isInitialized keep their values afterwards, so
        /// CreateReaderWriter would not open a new handle.
        /// </summary>
        static public unsafe void CloseHandle()
        {
            Module1.GrdCloseHandle(hGrd);
            Module1.GrdCleanup();
        }
    };
}
