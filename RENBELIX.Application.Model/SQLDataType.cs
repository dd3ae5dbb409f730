/*
 * Enumerates SQL data types; members take implicit values zero through nine in declaration order.
 */
using System;

namespace RENBELIX.Application.Model
{
    public enum SQLDataType
    {
        Bit,
        Date,
        DateTime,
        Decimal,
        Float,
        Int,
        Money,
        uniqueidentifier,
        Xml,
        String
    }
}
