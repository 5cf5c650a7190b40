/*
 * Backs the calibration reader-writer contract with per-camera parameters held by XmlFunctions.
 * Each float is turned into text and back using the culture CultureManager gives for the XML.
 * Reads and writes pass straight through with no buffered state, so the closing call has nothing
 * to do.
 */
using System;

using PeopleCounterFunctions;

namespace CalibrationParamsReadWriter
{
    internal class XMLReaderWriter : ReaderWriter
    {
        public override float ReadFloatParam(string paramName, int cameraIndex)
        {
            // Parsing and formatting use the same culture, so a value written by WriteFloatParam
            // reads back the same whatever the current thread's locale is.
            return Convert.ToSingle(XmlFunctions.GetCameraXMLParameter(paramName, cameraIndex), CultureManager.GetCultureOfXml());
        }

        /// <summary>
        ///   Same as  ReadFloatParam, but without check
        ///</summary>
        public float ReadFloatParamCheckless(string paramName, int cameraIndex)
        {
            return Convert.ToSingle(XmlFunctions.GetCameraXMLParameter(paramName, cameraIndex), CultureManager.GetCultureOfXml());
        }

        public override void WriteFloatParam(string paramName, int cameraIndex, float paramValue)
        {
            XmlFunctions.SetCameraXMLParameter(paramName, cameraIndex, paramValue.ToString(CultureManager.GetCultureOfXml()));
        }

        /// <summary>
        /// Same as WriteFloatParam, but without check
        /// </summary>
        public void WriteFloatParamCheckless(string paramName, int cameraIndex, float paramValue)
        {
            XmlFunctions.SetCameraXMLParameter(paramName, cameraIndex, paramValue.ToString(CultureManager.GetCultureOfXml()));
        }

        /// <summary>
        /// Nothing is held back between calls, because each write has already been handed to
        /// XmlFunctions.
        /// </summary>
        public override void EndReadWriting()
        {
        }
    };
}
