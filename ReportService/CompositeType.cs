/*
 * Data contract echoed by GetDataUsingDataContract: the service appends "Suffix" to StringValue
 * when BoolValue is true and returns the object.
 */
using System.Runtime.Serialization;

namespace ReportService
{
    [DataContract]
    public class CompositeType
    {

        [DataMember]
        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

        [DataMember]
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }

        /// <summary>
        /// Defaults for an instance built with new; with both unchanged, GetDataUsingDataContract
        /// returns StringValue "Hello Suffix".
        /// </summary>
        bool boolValue = true;
        string stringValue = "Hello ";
    }
}
