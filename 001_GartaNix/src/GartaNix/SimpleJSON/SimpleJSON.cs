/*
 * Enums for the JSON text output mode and node kinds; node kinds start at Array = 1.
 */
using System;

namespace GartaNix.SimpleJSON
{
    public enum JSONTextMode
    {
        Compact,
        Indent
    }
    
    public enum JSONNodeType
    {
        Array = 1,
        Object = 2,
        String = 3,
        Number = 4,
        NullValue = 5,
        Boolean = 6,
        None = 7,
    }

}
