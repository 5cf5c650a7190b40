/*
 * Finds the entrance for a shop and channel, or builds a new unsaved one.
 */
using System.Linq;
using StatisticsGraphicsInfrastructure.Mappings;

namespace StatisticsGraphicsInfrastructure
{
    public class EntranceService
    {
        private Repository<Entrance> repository;

        public EntranceService(Repository<Entrance> repository)
        {
            this.repository = repository;
        }

        #region Getting entrance for shop
        public Entrance GetEntranceFor(Shop shop, int channel)
        {
            // SingleOrDefault throws if two entrances share the shop ID and channel, so that pair
            // is kept unique.
            return repository.GetEntities().Where(e => e.Shop.ID == shop.ID && e.Channel == channel).SingleOrDefault();
        }
        #endregion Getting entrance for shop

        #region Create entrance or retrieve old
        public Entrance NewOrRetireve(Shop shop, int channel, string name)
        {
            var entr = GetEntranceFor(shop, channel);

            // name is used only for a new entrance; an existing one keeps its stored name.
            return entr ?? new Entrance { Channel = channel, Name = name, Shop = shop };
        }
        #endregion Create entrance or retrieve old
    }
}
