using System;

using CalibrationParamsReadWriter;
using PeopleCounterFunctions;

namespace CalibrationParamsReadWriter
{
    internal class XMLReaderWriter : ReaderWriter
    {
        public override float ReadFloatParam(string paramName, int cameraIndex)
        {
            float floatVal = Convert.ToSingle(XmlFunctions.GetCameraXMLParameter(paramName, cameraIndex), CultureManager.GetCultureOfXml());
            return floatVal;
        }

        /// <summary>
        ///   Same as  ReadFloatParam, but without check
        ///</summary>
        public float ReadFloatParamCheckless(string paramName, int cameraIndex)
        {
            float floatVal = Convert.ToSingle(XmlFunctions.GetCameraXMLParameter(paramName, cameraIndex), CultureManager.GetCultureOfXml());
            return floatVal;
        }

        public override void WriteFloatParam(string paramName, int cameraIndex, float paramValue)
        {
            float floatVal = paramValue;
            XmlFunctions.SetCameraXMLParameter(paramName, cameraIndex, floatVal.ToString(CultureManager.GetCultureOfXml()));
        }

        /// <summary>
        /// Same as WriteFloatParam, but without check
        /// </summary>
        public void WriteFloatParamCheckless(string paramName, int cameraIndex, float paramValue)
        {
            float floatVal = paramValue;
            XmlFunctions.SetCameraXMLParameter(paramName, cameraIndex, floatVal.ToString(CultureManager.GetCultureOfXml()));
        }

        public override void EndReadWriting()
        {
        }
    };
}
