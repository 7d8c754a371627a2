/*
 * Fetches all DB.UIText rows and copies each one, with its name and three language columns, into a
 * new Business.UIText.
 */
using VELTEVEX.Business;
using VELTEVEX.Models.DB;
using Melsatra.Data;
using System.Collections.Generic;
using System.Linq;

namespace VELTEVEX.Models
{
  public static class UITextDao
  {
    private static Business.UIText Map(DB.UIText uiText) {
      var obj = new Business.UIText() {
        UITextId = uiText.UITextId,
        UITextName = uiText.UITextName,
        TextEN = uiText.TextEN,
        TextZHTW = uiText.TextZHTW,
        TextZHCN = uiText.TextZHCN
      };

      return obj;
    }
    
    public static IEnumerable<Business.UIText> GetAll() {
      // The query runs at call time, and the mapping runs on each enumeration.
      return IDataAccessObjectExtensionMethods.Connection.Table<DB.UIText>().ToList().Select(x => Map(x));
    }
  }
}
