/*
 * A capped list: Add appends and drops the front item once over MaxCount; Pop takes the newest.
 */
using System.Collections.Generic;

public class CircularQuene<T> : List<T>
{
    int maxCount;

    public CircularQuene(int maxCount)
    {
        this.maxCount = maxCount;
    }

    public new void Add(T variable)
    {
        base.Add(variable);

        if (this.Count > maxCount)
        {
            // Removes one item only, so a lowered MaxCount shrinks the list gradually.
            RemoveAt(0);
        }
    }

    public int MaxCount
    {
        get { return maxCount; }
        set { maxCount = value; }
    }

    public T Pop()
    {
        T top = this[Count - 1];
        RemoveAt(Count - 1);

        return top;
    }
}
