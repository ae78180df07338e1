/*
 * Currency data for one player, with each BcCurrency keyed by string in currencyMap.
 */
using System.Collections.Generic;

public class BcPlayerCurrency
{
    #region Data
    public Dictionary<string, BcCurrency> currencyMap;

    public string playerId;
    #endregion

    #region Variables

    #endregion

    #region Public methods

    #endregion

    #region Private methods

    #endregion

}
