/*
 * Loads the salesman offer table and maps each row to a business SalesmanOffer with its offer
 * type, coin conversion rate, coin cost bounds and weight.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    public static class SalesmanOfferDao
    {
        private static SalesmanOffer Map(DB.SalesmanOffer salesmanOffer)
        {
            // Weight and the cost bounds are passed through unchanged; any weighted pick or cost
            // computation that uses them happens outside this class.
            return new SalesmanOffer
            {
                SalesmanOfferId = salesmanOffer.SalesmanOfferId,
                OfferType = salesmanOffer.OfferType,
                CoinConversionRate = salesmanOffer.CoinConversionRate,
                MinCoinCost = salesmanOffer.MinCoinCost,
                MaxCoinCost = salesmanOffer.MaxCoinCost,
                Weight = salesmanOffer.Weight
            };
        }

        public static IEnumerable<SalesmanOffer> GetAll()
        {
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.SalesmanOffer>().ToList().Select(x => Map(x));
        }
    }
}
