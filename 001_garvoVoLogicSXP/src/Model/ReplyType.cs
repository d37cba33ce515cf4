/*
 * Three reply shapes: a single integer, a bool, or an integer list.
 */
using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum ReplyType
    {
        Integer,
        Bool,
        IntegerList
    }
}
