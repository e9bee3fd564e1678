/*
 * Three process-wide static Hashtables, null until some code assigns them.
 */
using System;
using System.Collections;

internal class SharedCaches {
    internal static Hashtable Lookup;
    internal static Hashtable Cache;
    internal static Hashtable Index;
}
