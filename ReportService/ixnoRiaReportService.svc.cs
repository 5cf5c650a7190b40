/*
 * Service that receives hourly passage reports and shop heartbeats and serves the shop list.
 * ReportAboutPassages turns an SPassages message into a Passage with a Heights breakdown,
 * resolving its Shop and Entrance first, then stores it through DBAccess and records when the shop
 * last sent. SetShopStatus stamps the current time on a shop, and GetArrayOfShops reads that stamp
 * back to decide whether each shop is available, so the two depend on the same clock. No state
 * lives on the service object itself; each call creates its own DBAccess, repositories and
 * services.
 */
using System;
using System.ServiceModel;
using StatisticsGraphicsInfrastructure;
using System.Linq;
using StatisticsGraphicsInfrastructure.Mappings;
using System.Collections.Generic;

namespace ReportService
{
    /// <summary>
    /// A single instance serves every call, which works because methods keep all data in locals;
    /// exception details are returned to clients inside faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ixnoRiaReportService : IvCountReportService
    {
        public string GetData(int value)
        {
            return string.Format("You entered: {0}", value);
        }

        /// <summary>
        /// Mutates and returns the received object: BoolValue true with StringValue "Hi" gives
        /// "HiSuffix"; BoolValue false returns it unchanged.
        /// </summary>
        public CompositeType GetDataUsingDataContract(CompositeType composite)
        {
            if (composite.BoolValue)
            {
                composite.StringValue += "Suffix";
            }
            return composite;
        }

        /// <summary>
        /// Always returns 0 once storing succeeds.
        /// </summary>
        public int ReportAboutPassages(SPassages pass)
        {

            DBAccess access = new DBAccess();
            // The shop must be resolved before the entrance, since the entrance lookup takes the
            // Shop as its parent.
            Shop shop = new ShopService(new Repository<Shop>()).NewOrRetrive(pass.Shop);
            Entrance entr = new EntranceService(new Repository<Entrance>()).NewOrRetireve(shop, pass.EntranceIdx, pass.Entrance);

            //create heights and set them
            Heights heights = new Heights();

            // Minutes and seconds are dropped so each report falls on the hour: a report time of
            // 14:37:52 is stored as 14:00:00 on the same day.
            Passage passage = new Passage() { Time = new DateTime(pass.Time.Year, pass.Time.Month, pass.Time.Day, pass.Time.Hour, 0, 0), Entrance = entr, Incoming = pass.inPassages, Outgoing = pass.outPassages, Heights = heights };
            // The block runs if at least one array is present; the null-coalescing in each loop
            // lets a missing array count as empty, so a report with only HeightsIn still bins
            // those values. With both null, the Heights object stays all zeros but is still saved.
            if (pass.HeightsIn != null || pass.HeightsOut != null)
            {
                //Анализируем входящих и выходящих, высчитываем их по диапазонам мберов
                foreach(int i in pass.HeightsIn ?? new int[0])
                {
                    // Ranges are inclusive on both ends and checked in order; the first spans six
                    // values (80 to 85), the rest five each. For example 85 goes to I80_85, 86 to
                    // I86_90 and 93 to I91_95, while 79 or 216 match no branch and are not
                    // counted.
                    if (i >= 80 && i <= 85)
                    {
                        heights.I80_85++;
                    }
                    else if (i >= 86 && i <= 90)
                    {
                        heights.I86_90++;
                    }
                    else if (i >= 91 && i <= 95)
                    {
                        heights.I91_95++;
                    }
                    else if (i >= 96 && i <= 100)
                    {
                        heights.I96_100++;
                    }
                    else if (i >= 101 && i <= 105)
                    {
                        heights.I101_105++;
                    }
                    else if (i >= 106 && i <= 110)
                    {
                        heights.I106_110++;
                    }
                    else if (i >= 111 && i <= 115)
                    {
                        heights.I111_115++;
                    }
                    else if (i >= 116 && i <= 120)
                    {
                        heights.I116_120++;
                    }
                    else if (i >= 121 && i <= 125)
                    {
                        heights.I121_125++;
                    }
                    else if (i >= 126 && i <= 130)
                    {
                        heights.I126_130++;
                    }
                    else if (i >= 131 && i <= 135)
                    {
                        heights.I131_135++;
                    }
                    else if (i >= 136 && i <= 140)
                    {
                        heights.I136_140++;
                    }
                    else if (i >= 141 && i <= 145)
                    {
                        heights.I141_145++;
                    }
                    else if (i >= 146 && i <= 150)
                    {
                        heights.I146_150++;
                    }
                    else if (i >= 151 && i <= 155)
                    {
                        heights.I151_155++;
                    }
                    else if (i >= 156 && i <= 160)
                    {
                        heights.I156_160++;
                    }
                    else if (i >= 161 && i <= 165)
                    {
                        heights.I161_165++;
                    }
                    else if (i >= 166 && i <= 170)
                    {
                        heights.I166_170++;
                    }
                    else if (i >= 171 && i <= 175)
                    {
                        heights.I171_175++;
                    }
                    else if (i >= 176 && i <= 180)
                    {
                        heights.I176_180++;
                    }
                    else if (i >= 181 && i <= 185)
                    {
                        heights.I181_185++;
                    }
                    else if (i >= 186 && i <= 190)
                    {
                        heights.I186_190++;
                    }
                    else if (i >= 191 && i <= 195)
                    {
                        heights.I191_195++;
                    }
                    else if (i >= 196 && i <= 200)
                    {
                        heights.I196_200++;
                    }
                    else if (i >= 201 && i <= 205)
                    {
                        heights.I201_205++;
                    }
                    else if (i >= 206 && i <= 210)
                    {
                        heights.I206_210++;
                    }
                    else if (i >= 211 && i <= 215)
                    {
                        heights.I211_215++;
                    }
                }
                
                // Same ranges as the incoming loop, applied to outgoing readings and counted into
                // the O fields.
                foreach (int i in pass.HeightsOut ?? new int[0])
                {
                    if (i >= 80 && i <= 85)
                    {
                        heights.O80_85++;
                    }
                    else if (i >= 86 && i <= 90)
                    {
                        heights.O86_90++;
                    }
                    else if (i >= 91 && i <= 95)
                    {
                        heights.O91_95++;
                    }
                    else if (i >= 96 && i <= 100)
                    {
                        heights.O96_100++;
                    }
                    else if (i >= 101 && i <= 105)
                    {
                        heights.O101_105++;
                    }
                    else if (i >= 106 && i <= 110)
                    {
                        heights.O106_110++;
                    }
                    else if (i >= 111 && i <= 115)
                    {
                        heights.O111_115++;
                    }
                    else if (i >= 116 && i <= 120)
                    {
                        heights.O116_120++;
                    }
                    else if (i >= 121 && i <= 125)
                    {
                        heights.O121_125++;
                    }
                    else if (i >= 126 && i <= 130)
                    {
                        heights.O126_130++;
                    }
                    else if (i >= 131 && i <= 135)
                    {
                        heights.O131_135++;
                    }
                    else if (i >= 136 && i <= 140)
                    {
                        heights.O136_140++;
                    }
                    else if (i >= 141 && i <= 145)
                    {
                        heights.O141_145++;
                    }
                    else if (i >= 146 && i <= 150)
                    {
                        heights.O146_150++;
                    }
                    else if (i >= 151 && i <= 155)
                    {
                        heights.O151_155++;
                    }
                    else if (i >= 156 && i <= 160)
                    {
                        heights.O156_160++;
                    }
                    else if (i >= 161 && i <= 165)
                    {
                        heights.O161_165++;
                    }
                    else if (i >= 166 && i <= 170)
                    {
                        heights.O166_170++;
                    }
                    else if (i >= 171 && i <= 175)
                    {
                        heights.O171_175++;
                    }
                    else if (i >= 176 && i <= 180)
                    {
                        heights.O176_180++;
                    }
                    else if (i >= 181 && i <= 185)
                    {
                        heights.O181_185++;
                    }
                    else if (i >= 186 && i <= 190)
                    {
                        heights.O186_190++;
                    }
                    else if (i >= 191 && i <= 195)
                    {
                        heights.O191_195++;
                    }
                    else if (i >= 196 && i <= 200)
                    {
                        heights.O196_200++;
                    }
                    else if (i >= 201 && i <= 205)
                    {
                        heights.O201_205++;
                    }
                    else if (i >= 206 && i <= 210)
                    {
                        heights.O206_210++;
                    }
                    else if (i >= 211 && i <= 215)
                    {
                        heights.O211_215++;
                    }
                }
                
            }
            // Links the heights back to the passage so both sides of the relation are set before
            // the passage is stored.
            heights.Passage = passage;
            access.AddOrReplacePassage(passage);
            // Recorded after the passage is stored, so the time is only updated when storing
            // succeeded.
            access.SetLastSendTime(pass.Shop, DateTime.Now);
            return 0;
        }

        /// <summary>
        /// Heartbeat: only the shop name is read, and the time of the call becomes LastCheckTime,
        /// which GetArrayOfShops compares against.
        /// </summary>
        public void SetShopStatus(SShop shop)
        {

            DBAccess access = new DBAccess();
            access.SetShopStatus(new Shop { Name = shop.Name, LastCheckTime = DateTime.Now });
        }

        public void ChangeShopName(string oldName, string newName)
        {

            DBAccess access = new DBAccess();
            access.ChangeShopName(oldName, newName);
        }

        /// <summary>
        /// Builds one SShop per stored shop, deriving availability from the age of its last
        /// heartbeat.
        /// </summary>
        public List<SShop> GetArrayOfShops()
        {
            Repository<Shop> repository = new Repository<Shop>();
            List<Shop> shops = repository.GetEntities().ToList();
            List<SShop> res = new List<SShop>();
            foreach (Shop s in shops)
            {
                SShop sShop = new SShop();
                sShop.Name = s.Name;
                // Both this and SetShopStatus use local DateTime.Now, so the age is measured on
                // one clock.
                TimeSpan span = DateTime.Now - s.LastCheckTime;
                // A shop needs a heartbeat within the last 10 seconds to be reported available: a
                // check 4 seconds ago gives Avalible, one exactly 10 seconds ago gives
                // NotAvalible.
                if (span.TotalSeconds >= 10)
                {
                    sShop.Status = ShopStatus.NotAvalible;
                }
                else
                {
                    sShop.Status = ShopStatus.Avalible;
                }
                res.Add(sShop);
            }
            return res;
        }

        /// <summary>
        /// Echoes the input after a fixed prefix, so a client can tell the service is responding.
        /// </summary>
        public string TestMetod(string s)
        {
            return "Service is avalible: " + s;
        }
    }
}
