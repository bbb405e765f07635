using System;

public class BaseData
{
    public int index;

    public virtual void Init(string docName, int seq)
    {
        index = seq;
    }
}

// Column B of the sheet names the row's type; index counts the rows of that type above this one.
public class BaseData<T> : BaseData where T : struct
{
    private const int INDEX_TYPE = 1;

    public T type;

    public override void Init(string docName, int seq)
    {
        type = ReadType(docName, seq);
        index = 0;
        for (int i = 0; i < seq; i++)
            if (ReadType(docName, i).Equals(type)) index++;
    }

    private static T ReadType(string docName, int seq)
    {
        return (T)Enum.Parse(typeof(T), GoogleDocAPI.GetValue<string>(docName, seq + 1, INDEX_TYPE));
    }
}
