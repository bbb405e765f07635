using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum GDRanageDirection
{
    Collumn,
    Row,
}

// A cell named as in a spreadsheet ("A1" is the first column of the first row) and the direction to read from it.
public class GDCellRange
{
    public int row;
    public int column;
    public GDRanageDirection direction;

    public GDCellRange(string cell, GDRanageDirection direction)
    {
        int i = 0;
        for (; i < cell.Length && char.IsLetter(cell[i]); i++)
            column = column * 26 + char.ToUpperInvariant(cell[i]) - 'A' + 1;
        column--;
        row = int.Parse(cell.Substring(i)) - 1;
        this.direction = direction;
    }
}

// Reads the sheets shipped as Resources/<doc>.tsv: one row per line, tab-separated cells.
public static class GoogleDocAPI
{
    private static Dictionary<string, string[][]> sheets = new Dictionary<string, string[][]>();

    private static string Cell(string doc, int row, int col)
    {
        string[][] sheet;
        if (!sheets.TryGetValue(doc, out sheet))
        {
            string[] lines = Resources.Load<TextAsset>(doc).text.Replace("\r", string.Empty).Split('\n');
            sheet = new string[lines.Length][];
            for (int i = 0; i < lines.Length; i++)
                sheet[i] = lines[i].Split('\t');
            sheets.Add(doc, sheet);
        }
        return row < sheet.Length && col < sheet[row].Length ? sheet[row][col] : string.Empty;
    }

    // An empty cell reads as the type's default value.
    public static T GetValue<T>(string doc, int row, int col)
    {
        string text = Cell(doc, row, col);
        if (text.Length == 0 && typeof(T).IsValueType)
            return default(T);
        return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }

    // The range's cell is the label: the values follow it (below for Collumn, to the right for Row)
    // up to the first empty cell, or at most count values when count > 0.
    public static T[] GetArray<T>(string doc, GDCellRange range, int count)
    {
        List<T> list = new List<T>();
        bool down = range.direction == GDRanageDirection.Collumn;
        for (int i = 1; count <= 0 || i <= count; i++)
        {
            int row = range.row + (down ? i : 0), col = range.column + (down ? 0 : i);
            if (Cell(doc, row, col).Length == 0)
                break;
            list.Add(GetValue<T>(doc, row, col));
        }
        return list.ToArray();
    }
}
