/*
 * Serializable language enum, numbered from English = 0 in declaration order.
 */
using System;

[Serializable]
public enum Language
{
    English,
    French,
    German,
    Spanish,
    Russian,
    Indonesian,
    Vietnamese,
    Thai,
    Korean,
    Chinese,
    Italian,
    Portuguese
} // public enum Language
