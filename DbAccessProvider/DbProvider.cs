/*
 * Reads shops, entrances, passages and users from PostgreSQL through Npgsql and builds them with
 * the entity classes' Create factory methods. Every public method goes through Read, which opens a
 * new connection for each call, binds the optional @id value and passes each row to a callback
 * that builds and collects objects. Each result is a complete in-memory list wrapped with
 * AsQueryable, so any later LINQ runs over those objects rather than as SQL. Entrances come with
 * their shop from one joined query, and GetPassages reuses that entrance set to attach each
 * passage's entrance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Npgsql;

namespace DbAccessProvider
{
    /// <summary>
    /// The web page's access to the people-counter database: shops, entrances, passages and users as
    /// the ixnoriaModel entity classes. No object context runs here, so it reads PostgreSQL through
    /// Npgsql, with the connection string "ixnoriaEntities" of the program's configuration.
    /// </summary>
    public class DbProvider
    {
        /// <summary>
        /// ReadEntrances reads the columns by position: 0 to 3 are the entrance and 4 to 7 its
        /// shop, so this order must stay. The trailing space lets callers append a WHERE clause,
        /// and with nothing appended it returns every entrance.
        /// </summary>
        const string EntranceQuery = "SELECT e.ID, e.Channel, e.Name, e.ShopID, s.ID, s.Name, s.LastCheckTime, s.LastSendTime FROM Entrance e JOIN Shop s ON s.ID = e.ShopID ";

        /// <summary>
        /// Read once when a DbProvider is constructed; if the configuration has no
        /// "ixnoriaEntities" entry, the indexer gives null and construction throws
        /// NullReferenceException.
        /// </summary>
        readonly string connectionString = ConfigurationManager.ConnectionStrings["ixnoriaEntities"].ConnectionString;

        public Shop GetShop(int id)
        {
            // Returns null when no row matches, and throws InvalidOperationException if more than
            // one row does.
            return ReadShops("SELECT ID, Name, LastCheckTime, LastSendTime FROM Shop WHERE ID = @id", id).SingleOrDefault();
        }

        public IQueryable<Shop> GetShops()
        {
            // Passing null as the value means no parameter is bound.
            return ReadShops("SELECT ID, Name, LastCheckTime, LastSendTime FROM Shop ORDER BY ID", null).AsQueryable();
        }

        /// <summary>
        /// The shops linked to the user in UsersInShops.
        /// </summary>
        public IQueryable<Shop> GetShops(Guid userId)
        {
            return ReadShops("SELECT ID, Name, LastCheckTime, LastSendTime FROM Shop WHERE ID IN (SELECT ShopID FROM UsersInShops WHERE UserId = @id) ORDER BY ID", userId).AsQueryable();
        }

        /// <summary>
        /// The entrance with its shop.
        /// </summary>
        public Entrance GetEntrance(int id)
        {
            return ReadEntrances(EntranceQuery + "WHERE e.ID = @id", id).SingleOrDefault();
        }

        public IQueryable<Entrance> GetShopEntrances(int shopId)
        {
            return ReadEntrances(EntranceQuery + "WHERE e.ShopID = @id ORDER BY e.ID", shopId).AsQueryable();
        }

        public IQueryable<Users> GetUsers()
        {
            List<Users> users = new List<Users>();
            // Every column is read by position with no IsDBNull check, so a NULL in any of them
            // makes the Get call throw.
            Read("SELECT ApplicationId, UserId, UserName, IsAnonymous, LastActivityDate FROM Users ORDER BY UserName", null, r =>
                users.Add(Users.CreateUsers(r.GetGuid(0), r.GetGuid(1), r.GetString(2), r.GetBoolean(3), r.GetDateTime(4))));
            return users.AsQueryable();
        }

        /// <summary>
        /// All passages, each with its entrance and that entrance's shop.
        /// </summary>
        public IQueryable<Passage> GetPassages()
        {
            // Loads every entrance keyed by ID before reading passages. ToDictionary throws if two
            // rows share an ID.
            Dictionary<int, Entrance> entrances = ReadEntrances(EntranceQuery, null).ToDictionary(e => e.ID);
            List<Passage> passages = new List<Passage>();
            Read("SELECT ID, Incoming, Outgoing, Time, EntranceID FROM Passage ORDER BY ID", null, r =>
            {
                Passage passage = Passage.CreatePassage(r.GetInt32(0), r.GetInt32(1), r.GetInt32(2), r.GetDateTime(3), r.GetInt32(4));
                // A passage whose EntranceID is missing from the map throws KeyNotFoundException.
                // Passages of the same entrance share one Entrance object.
                passage.Entrance = entrances[passage.EntranceID];
                passages.Add(passage);
            });
            return passages.AsQueryable();
        }

        List<Shop> ReadShops(string sql, object id)
        {
            List<Shop> shops = new List<Shop>();
            Read(sql, id, r => shops.Add(Shop.CreateShop(r.GetInt32(0), r.GetString(1), r.GetDateTime(2), r.GetDateTime(3))));
            return shops;
        }

        List<Entrance> ReadEntrances(string sql, object id)
        {
            // The shop cache lasts for one call only. For example, entrances 1 and 2 of shop 5 get
            // the same Shop instance, built from the first of their rows.
            Dictionary<int, Shop> shops = new Dictionary<int, Shop>();
            List<Entrance> entrances = new List<Entrance>();
            Read(sql, id, r =>
            {
                // The factory takes ID, Channel and ShopID from positions 0, 1 and 3. Name, at
                // position 2, is set on the next line.
                Entrance entrance = Entrance.CreateEntrance(r.GetInt32(0), r.GetInt32(1), r.GetInt32(3));
                // Name is the only column checked for NULL here, because it is the only nullable
                // property on Entrance.
                entrance.Name = r.IsDBNull(2) ? null : r.GetString(2);
                Shop shop;
                if (!shops.TryGetValue(r.GetInt32(4), out shop))
                {
                    shops[r.GetInt32(4)] = shop = Shop.CreateShop(r.GetInt32(4), r.GetString(5), r.GetDateTime(6), r.GetDateTime(7));
                }
                entrance.Shop = shop;
                entrances.Add(entrance);
            });
            return entrances;
        }

        /// <summary>
        /// Runs the query (with the value, if any, as parameter @id) and hands each row on.
        /// </summary>
        void Read(string sql, object id, Action<NpgsqlDataReader> row)
        {
            // The connection and command are disposed even when the callback throws partway
            // through the rows.
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                if (id != null)
                {
                    // Bound as "id", which the SQL refers to as @id. Queries without @id pass null
                    // and get no parameter.
                    command.Parameters.AddWithValue("id", id);
                }
                connection.Open();
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The callback must take its values during this call, because the reader
                        // moves on to the next row afterwards.
                        row(reader);
                    }
                }
            }
        }
    }
}
