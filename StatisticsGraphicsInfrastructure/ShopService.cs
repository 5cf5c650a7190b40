/*
 * Finds a shop by exact name, taking the first match, or builds a new one.
 */
using System.Linq;
using StatisticsGraphicsInfrastructure.Mappings;
 
namespace StatisticsGraphicsInfrastructure
{
    public class ShopService
    {
        private Repository<Shop> repository;

        public ShopService(Repository<Shop> repository)
        {
            this.repository = repository;
        }

        #region Get shop by name
        public Shop GetShopByName(string name)
        {
            return repository.GetEntities().Where(s => s.Name == name).FirstOrDefault();
        }
        #endregion Get shop by name

        #region Create shop or retrieve old
        /// <summary>
        /// A shop built here is not saved; the caller must add a new one through a repository.
        /// </summary>
        public Shop NewOrRetrive(string name)
        {
            var shop = GetShopByName(name);

            return shop ?? new Shop { Name = name };
        }
        #endregion Create shop or retrieve old
    }  
} 
