using System.Collections.Generic;

public class CircularQuene<T> : List<T>
{
    int count;

    public CircularQuene(int maxCount)
    {
        this.count = maxCount;
    }

    /// <summary>
    /// Removes only one oldest entry per call, so a lowered MaxCount takes several Adds to trim.
    /// AddRange and Insert skip the cap.
    /// </summary>
    public new void Add(T variable)
    {
        base.Add(variable);

        if (this.Count > count)
        {
            RemoveAt(0);
        }
    }

    public int MaxCount
    {
        get { return count; }
        set { count = value; }
    }

    /// <summary>
    /// Takes the newest entry. Throws on an empty list.
    /// </summary>
    public T Pop()
    {
        T top = this[Count - 1];
        RemoveAt(Count - 1);

        return top;
    }
}
