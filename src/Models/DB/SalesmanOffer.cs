/*
 * Maps salesman_offer rows: an offer type, a coin conversion rate, a minimum and maximum coin
 * cost, and a weight.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace VELTEVEX.Models.DB
{
    [Table("salesman_offer")]
	public class SalesmanOffer : IDataAccessObject
	{
		[AutoIncrement, PrimaryKey]
		[Column("salesman_offer_id")]
		public int SalesmanOfferId { get; set; }
		
		[Column("offer_type")]
		public string OfferType { get; set; }
		
		/// <summary>
		/// The column name is matched exactly as written in the attribute, so it must stay in step
		/// with the database's own column.
		/// </summary>
		[Column("coin_converesion_rate")]
		public int CoinConversionRate { get; set; }
		
		[Column("min_coin_cost")]
		public long MinCoinCost { get; set; }
		
		[Column("max_coin_cost")]
		public long MaxCoinCost { get; set; }
		
		[Column("weight")]
		public int Weight { get; set; }
	}
}
