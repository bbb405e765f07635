using System.Collections.Generic;

// Builds one TData per row of a sheet and groups the rows by their type.
public abstract class BaseDataContainer<TKey, TData> where TKey : struct where TData : BaseData<TKey>, new()
{
    public bool IsInitialized { get; protected set; }

    protected Dictionary<TKey, List<TData>> lists = new Dictionary<TKey, List<TData>>();

    public virtual void Init(string docName)
    {
        if (IsInitialized == true)
            return;

        string[] keyArray = GoogleDocAPI.GetArray<string>(docName, new GDCellRange("A1", GDRanageDirection.Collumn), 0);
        for (int i = 0; i < keyArray.Length; i++)
        {
            TData tempData = new TData();
            tempData.Init(docName, i);
            if (!lists.ContainsKey(tempData.type))
                lists.Add(tempData.type, new List<TData>());
            lists[tempData.type].Add(tempData);
        }

        IsInitialized = true;
    }

    public virtual TData GetData(TKey key, int index)
    {
        return lists[key][index];
    }

    public virtual int GetCount(TKey key)
    {
        List<TData> list;
        return lists.TryGetValue(key, out list) ? list.Count : 0;
    }
}
