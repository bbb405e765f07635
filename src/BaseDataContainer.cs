/*
 * Base for containers that build one TData per key found in a Google Docs sheet and serve them by
 * index; Init fills the list once, and later calls return without reloading.
 */
using System.Collections.Generic;

public abstract class BaseDataContainer<TData> where TData : BaseData, new()
{
    #region Property

    public bool IsInitialized { get; protected set; }

    #endregion

    #region Members

    protected int count = 0;
    protected List<TData> list = new List<TData>();

    #endregion

    public virtual void Init(string docName)
    {
        if (IsInitialized == true)
            return;

        string[] keyArray = GoogleDocAPI.GetArray<string>(docName, new GDCellRange("A1", GDRanageDirection.Collumn), 0);
        for (int i = 0; i < keyArray.Length; i++)
        {
            TData tempData = new TData();
            tempData.Init(docName, i);
            list.Add(tempData);
        }

        count = list.Count;

        IsInitialized = true;
    }

    public virtual TData GetData(int index)
    {
        // Uses the List indexer, so an index outside 0 to count-1 throws
        // ArgumentOutOfRangeException.
        return list[index];
    }

    public virtual int GetCount()
    {
        return count;
    }
}
