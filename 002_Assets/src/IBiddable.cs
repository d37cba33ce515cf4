using System;

/// <summary>
/// Something a player bids on with the radial pricing menu (a stockpile).
/// </summary>
public interface IBiddable
{
    /// <summary>
    /// Moves the bid marker to the pricing option at index; with input the local player placed it,
    /// so it is taken as their bid, without input it only shows the price.
    /// </summary>
    void BidOnStockpile(int index, bool input, Guid PlayerID);
}
