/*
 * Data contract for one hourly passage report from a shop entrance, consumed by
 * ReportAboutPassages. It carries visitor counts and the raw height readings that the service bins
 * into ranges.
 */
using System;
using System.Runtime.Serialization;

namespace ReportService
{
    [DataContract]
    public class SPassages
    {
        /// <summary>
        /// Raw height readings, one per visitor; each is counted into a 5-unit range from 80 to
        /// 215, and values outside it are not counted. Either array may be null.
        /// </summary>
        [DataMember]
        public int[] HeightsIn
        {
            get { return heightsIn; }
            set { heightsIn = value; }
        }

        [DataMember]
        public int[] HeightsOut
        {
            get { return heightsOut; }
            set { heightsOut = value; }
        }


        /// <summary>
        /// Shop name; the service resolves the shop record and stamps its last send time by this
        /// value.
        /// </summary>
        [DataMember]
        public string Shop
        {
            get { return shop; }
            set { shop = value; }
        }

        [DataMember]
        public string Entrance
        {
            get { return entrance; }
            set { entrance = value; }
        }

        /// <summary>
        /// Index passed with Entrance to EntranceService.NewOrRetireve for the reported shop.
        /// </summary>
        [DataMember]
        public int EntranceIdx
        {
            get { return entranceIdx; }
            set { entranceIdx = value; }
        }

        [DataMember]
        public int inPassages
        {
            get { return _inPassages; }
            set { _inPassages = value; }
        }

        [DataMember]
        public int outPassages
        {
            get { return _outPassages; }
            set { _outPassages = value; }
        }

        /// <summary>
        /// Only year, month, day and hour are kept when the report is stored.
        /// </summary>
        [DataMember]
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        private string shop;
        private string entrance;
        private int entranceIdx;
        private int _inPassages;
        private int _outPassages;
        private DateTime time;

        private int[] heightsIn;
        private int[] heightsOut;
    }
}
