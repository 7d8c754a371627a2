/*
 * Maps each row of the other-text table to a business OtherText through the shared connection,
 * reading the whole table on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Melsatra.Data;
using VELTEVEX.Business;
using DB = VELTEVEX.Models.DB;

namespace VELTEVEX.Models
{
    /// <summary>
    /// Loads localized texts not covered by the enemy, tower and UI text tables.
    /// </summary>
    public static class OtherTextDao
    {
        /// <summary>
        /// ReferenceId and OtherTextType are copied as stored. Resolving what a reference points
        /// at, and picking one of the three text columns, is left to the caller.
        /// </summary>
        private static OtherText Map(DB.OtherText otherText)
        {
            return new OtherText
            {
                OtherTextId = otherText.OtherTextId,
                OtherTextType = otherText.OtherTextType,
                ReferenceId = otherText.ReferenceId,
                TextEN = otherText.TextEN,
                TextZHTW = otherText.TextZHTW,
                TextZHCN = otherText.TextZHCN
            };
        }

        public static IEnumerable<OtherText> GetAll()
        {
            return IDataAccessObjectExtensionMethods.Connection.Table<DB.OtherText>().ToList().Select(x => Map(x));
        }
    }
}
