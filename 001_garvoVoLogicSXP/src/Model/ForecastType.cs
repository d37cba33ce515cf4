/*
 * Lists the forecast die outcomes: four bust, five grow and three dividend results.
 */
using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum ForecastType
    {
        Bust1,
        Bust2,
        Bust3,
        Bust4,
        Grow1,
        Grow2,
        Grow3,
        Grow4,
        Grow5,
        Dividend1,
        Dividend2,
        Dividend3,
    }
}
