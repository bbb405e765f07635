/*
 * Reads the Localization sheet once, through a lazily created single instance. The header row to
 * the right of A1 gives the language codes, and column A below A1 gives the keys. The Korean
 * column is chosen on Korean systems, the English one otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Texts from the Localization sheet: column A holds the key, the header names each language's column.
public class GoogleDocsLocalization
{
    private static GoogleDocsLocalization instance;
    public static GoogleDocsLocalization Instance
    {
        get
        {
            if (instance == null)
                instance = new GoogleDocsLocalization();
            return instance;
        }
    }

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    public bool IsKorean
    {
        get { return Application.systemLanguage == SystemLanguage.Korean; }
    }

    private GoogleDocsLocalization()
    {
        string doc = AppData.DOCS_LOCALIZATION;
        string[] languages = GoogleDocAPI.GetArray<string>(doc, new GDCellRange("A1", GDRanageDirection.Row), 0);
        // GetArray skips A1, so language i sits in column i + 1. With B1 "en" and C1 "ko", "ko"
        // gives index 1 and column 2. A missing code gives -1, clamped to 0, so column 1 is used.
        int col = Math.Max(0, Array.IndexOf(languages, IsKorean ? "ko" : "en")) + 1;
        string[] keys = GoogleDocAPI.GetArray<string>(doc, new GDCellRange("A1", GDRanageDirection.Collumn), 0);
        for (int i = 0; i < keys.Length; i++)
            texts[keys[i]] = GoogleDocAPI.GetValue<string>(doc, i + 1, col).Replace("\\n", "\n");
    }

    // A missing key returns the key itself.
    public string Get(string key)
    {
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }

    public string Format(string key, params object[] args)
    {
        return string.Format(Get(key), args);
    }
}
