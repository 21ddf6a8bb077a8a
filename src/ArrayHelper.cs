using System.Collections.Generic;

public static class ArrayHelper
{
    /// <summary>
    /// The last element of the list. The list must not be empty.
    /// </summary>
    public static T Last<T>(List<T> list)
    {
        return list[list.Count - 1];
    }

    /// <summary>
    /// Removes the last element of the list and returns it. The list must not be empty.
    /// </summary>
    public static T Pop<T>(List<T> list)
    {
        T last = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return last;
    }
}
