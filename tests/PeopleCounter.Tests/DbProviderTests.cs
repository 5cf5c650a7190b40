/*
 * Checks the web page's DbProvider against a PostgreSQL database that is filled once per test
 * class. The Data fixture runs after the report import of its base class and adds membership rows
 * by raw SQL. Every test then builds its own DbProvider and only reads. Shops are looked up by
 * name rather than by ID, because the import assigns the IDs. Lists whose order the provider does
 * not fix are sorted before they are compared.
 */
using System;
using System.Configuration;
using System.Linq;
using DbAccessProvider;
using Npgsql;
using Xunit;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// The web page's DbProvider over the reports DBStatisticsLoader imported (ShopA with channels 1
    /// and 2, ShopB with channel 1), an Administrator and a user linked to ShopA added by SQL.
    /// </summary>
    public class DbProviderTests : IClassFixture<DbProviderTests.Data>
    {
        /// <summary>
        /// xUnit builds this once and shares it with every test in the class; the tests only read,
        /// so the rows stay as the constructor left them.
        /// </summary>
        public class Data : ImportedReports
        {
            public readonly Guid AdminId = Guid.NewGuid();
            public readonly Guid UserId = Guid.NewGuid();

            public Data()
            {
                Guid application = Guid.NewGuid();
                // Empties all membership tables first, so rows left by another run or test class
                // cannot add users or shop links to what the tests count.
                Sql("TRUNCATE Applications, Users, Memberships, Roles, UsersInRoles, Profiles, UsersInShops");
                Sql("INSERT INTO Applications (ApplicationName, ApplicationId) VALUES ('/', @a)", application);
                // The values are positional, so they follow the Users table's column order:
                // application, user ID, name, a false flag and the creation time.
                Sql("INSERT INTO Users VALUES (@a, @b, 'admin', false, now())", application, AdminId);
                Sql("INSERT INTO Users VALUES (@a, @b, 'user', false, now())", application, UserId);
                // Links only the user, looking up ShopA by its imported ID; the administrator
                // stays unlinked, which is why GetShops(AdminId) is empty below.
                Sql("INSERT INTO UsersInShops SELECT @a, ID FROM Shop WHERE Name = 'ShopA'", UserId);
            }

            static void Sql(string sql, params object[] values)
            {
                using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["ixnoriaEntities"].ConnectionString))
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue(((char)('a' + i)).ToString(), values[i]);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
        }

        readonly Data data;
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own provider while sharing
        /// the fixture's data.
        /// </summary>
        readonly DbProvider provider = new DbProvider();

        public DbProviderTests(Data data)
        {
            this.data = data;
        }

        Shop ShopA
        {
            // Queried anew on every use; Single throws if the import left no shop, or more than
            // one, named ShopA.
            get { return provider.GetShops().Single(s => s.Name == "ShopA"); }
        }

        [Fact]
        public void ShopsAreTheImportedOnesWithTheirTimes()
        {
            // The names are sorted because GetShops gives no fixed order.
            Assert.Equal(new[] { "ShopA", "ShopB" }, provider.GetShops().Select(s => s.Name).OrderBy(n => n));

            Shop shop = provider.GetShop(ShopA.ID);
            Assert.Equal("ShopA", shop.Name);
            Assert.Equal(new DateTime(2009, 1, 6, 12, 0, 0), shop.LastSendTime);
        }

        [Fact]
        public void EntrancesOfAShopComeAsStoredWithTheirShop()
        {
            Entrance[] entrances = provider.GetShopEntrances(ShopA.ID).ToArray();
            Assert.Equal(new[] { 1, 2 }, entrances.Select(e => e.Channel).OrderBy(c => c));
            // Compares the returned IDs with themselves in sorted order, so the entrances must
            // come in ascending ID order.
            Assert.Equal(entrances.Select(e => e.ID).OrderBy(id => id), entrances.Select(e => e.ID));
            Assert.All(entrances, e => Assert.Equal("ShopA", e.Shop.Name));

            Entrance entrance = provider.GetEntrance(entrances.Single(e => e.Channel == 2).ID);
            Assert.Equal(2, entrance.Channel);
            Assert.Equal(ShopA.ID, entrance.ShopID);
            Assert.Equal("ShopA", entrance.Shop.Name);
        }

        [Fact]
        public void AUserSeesHisLinkedShopsAndTheAdministratorListsEveryShop()
        {
            Guid userId = provider.GetUsers().First(u => u.UserName.Equals("user")).UserId;
            Assert.Equal(data.UserId, userId);
            Assert.Equal(new[] { "ShopA" }, provider.GetShops(userId).Select(s => s.Name));

            // The administrator has no linked shops, so the per-user overload yields nothing;
            // listing every shop goes through the overload without a user.
            Assert.Empty(provider.GetShops(data.AdminId));
            Assert.Equal(2, provider.GetShops().Count());
        }

        [Fact]
        public void PassagesFilterThroughTheirEntrancesShopAsTheControllerDoes()
        {
            int shop = ShopA.ID;
            // The end is the last second of the final day and both bounds are inclusive, so the
            // whole of that day counts.
            DateTime startTime = new DateTime(2009, 1, 4), endTime = new DateTime(2009, 1, 6, 23, 59, 59);

            // Filters all passages in memory on the entrance's shop and the time, the way the
            // controller does. It then orders by channel and time so the arrays below line up.
            Passage[] passages = provider.GetPassages().Where(passage => passage.Entrance.ShopID == shop && passage.Time >= startTime && passage.Time <= endTime)
                .OrderBy(p => p.Entrance.Channel).ThenBy(p => p.Time).ToArray();

            // Three passages on channel 1 and one on channel 2 fall within the range; passages[1]
            // is the second passage of channel 1.
            Assert.Equal(new[] { 1, 1, 1, 2 }, passages.Select(p => p.Entrance.Channel));
            Assert.Equal(new[] { 12, 5, 8, 3 }, passages.Select(p => p.Incoming));
            Assert.Equal(new[] { 7, 4, 6, 2 }, passages.Select(p => p.Outgoing));
            Assert.Equal(new DateTime(2009, 1, 5, 11, 0, 0), passages[1].Time);
            Assert.All(passages, p => Assert.Equal(p.Entrance.ID, p.EntranceID));
        }

        [Fact]
        public void UnknownIdsGiveNothing()
        {
            // Unknown IDs give null from the single getters and empty results from the list
            // getters, not an exception.
            Assert.Null(provider.GetShop(-1));
            Assert.Null(provider.GetEntrance(-1));
            Assert.Empty(provider.GetShopEntrances(-1));
            Assert.Empty(provider.GetShops(Guid.NewGuid()));
        }
    }
}
