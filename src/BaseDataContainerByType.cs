using System.Collections.Generic;

// Builds one TData per row of a sheet, as the one-parameter container does, and groups the rows by their type.
public abstract class BaseDataContainer<TKey, TData> : BaseDataContainer<TData> where TKey : struct where TData : BaseData<TKey>, new()
{
    protected Dictionary<TKey, List<TData>> lists = new Dictionary<TKey, List<TData>>();

    public override void Init(string docName)
    {
        if (IsInitialized == true)
            return;

        base.Init(docName);
        foreach (TData data in list)
        {
            if (!lists.ContainsKey(data.type))
                lists.Add(data.type, new List<TData>());
            lists[data.type].Add(data);
        }
    }

    public virtual TData GetData(TKey key, int index)
    {
        return lists[key][index];
    }

    public virtual int GetCount(TKey key)
    {
        List<TData> rows;
        return lists.TryGetValue(key, out rows) ? rows.Count : 0;
    }
}
