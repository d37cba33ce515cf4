/*
 * Serializable pairing of a stock type, a forecast type and the Onlyknowledge flag; the copy
 * constructor lets Game and Player give each copied forecast its own object.
 */
using System;

namespace garvoVo.Logic.SXP.Model 
{
    [Serializable]
    public class ForecastPair
    {
        public StockType StockType { get; set; }
        public ForecastType ForecastType { get; set; }
        public bool Onlyknowledge { get; set; }

        public ForecastPair()
        { }

        public ForecastPair(ForecastPair copy)
        {
            StockType = copy.StockType;
            ForecastType = copy.ForecastType;
            Onlyknowledge = copy.Onlyknowledge;
        }
    }
}
