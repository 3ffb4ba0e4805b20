using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;

/// <summary>
/// Reads one tab of the balance sheet as CSV: the first row names the fields, each further row is
/// one item. The address is a setting (BALANCE_SHEET_ADDRESS), a URL or a file path in which {0}
/// stands for the sheet id and {1} for the tab.
/// </summary>
public static class SheetReader
{
    public static string address = Environment.GetEnvironmentVariable("BALANCE_SHEET_ADDRESS");

    /// <summary>
    /// Null when the sheet can't be read.
    /// </summary>
    public static T[] ReadSheet<T>(string sheetId, string tab) where T : new()
    {
        if (string.IsNullOrEmpty(address) || sheetId == null)
            return null;
        try
        {
            string location = string.Format(address, Uri.EscapeDataString(sheetId), Uri.EscapeDataString(tab));
            string csv;
            if (location.StartsWith("http://") || location.StartsWith("https://"))
                using (var client = new HttpClient())
                    csv = client.GetStringAsync(location).Result;
            else
                csv = File.ReadAllText(location);
            return Parse<T>(csv);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("Sheet " + tab + " not read: " + e.Message);
            return null;
        }
    }

    static T[] Parse<T>(string csv) where T : new()
    {
        List<List<string>> rows = SplitRows(csv);
        if (rows.Count == 0)
            return null;
        List<string> names = rows[0];
        List<T> items = new List<T>();
        for (int r = 1; r < rows.Count; r++)
        {
            T item = new T();
            for (int c = 0; c < names.Count && c < rows[r].Count; c++)
            {
                FieldInfo field = typeof(T).GetField(names[c].Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (field != null && rows[r][c] != "")
                    field.SetValue(item, Convert(rows[r][c], field.FieldType));
            }
            items.Add(item);
        }
        return items.ToArray();
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(bool))
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits CSV into rows of cells; quoted cells may hold commas, line breaks and doubled quotes.
    /// </summary>
    static List<List<string>> SplitRows(string csv)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var cell = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i < csv.Length; i++)
        {
            char ch = csv[i];
            if (quoted)
            {
                if (ch == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
                    cell.Append(csv[++i]);
                else if (ch == '"')
                    quoted = false;
                else
                    cell.Append(ch);
            }
            else if (ch == '"')
                quoted = true;
            else if (ch == ',')
            {
                row.Add(cell.ToString());
                cell.Clear();
            }
            else if (ch == '\n' || ch == '\r')
            {
                if (ch == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                    i++;
                row.Add(cell.ToString());
                cell.Clear();
                if (row.Count > 1 || row[0] != "")
                    rows.Add(row);
                row = new List<string>();
            }
            else
                cell.Append(ch);
        }
        row.Add(cell.ToString());
        if (row.Count > 1 || row[0] != "")
            rows.Add(row);
        return rows;
    }
}
