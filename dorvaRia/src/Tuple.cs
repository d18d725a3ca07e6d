using System;

namespace dorvaRia {
public static class Tuple
{
    /// <summary>
    /// Lets callers write Tuple.Create(a, b) without type arguments. The fields are readonly, so a
    /// tuple never changes after construction.
    /// </summary>
    public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
    {
        return new Tuple<T1, T2>(item1, item2);
    }
}


    /// <summary>
    /// Compatibe with Tuple in .net 4.0 framework
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
public class Tuple<T1, T2>
{
    /// <summary>
    /// Get value of item1
    /// </summary>
    public readonly T1 Item1;
    /// <summary>
    /// Get value of item2
    /// </summary>
    public readonly T2 Item2;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="item1">Item1 of the tupple</param> 
    /// <param name="item2">Item2 of the tupple</param> 
    public Tuple(T1 item1, T2 item2)
    {
        Item1 = item1;
        Item2 = item2;
    }
}
}
