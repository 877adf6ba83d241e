// Stand-in for NGUI's Localization: looks keys up in the "Localization" text asset (KEY,<language>,... rows), else gives the key back.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization {
    static string mLanguage;
    static bool mLoaded = false;
    static string[] mLanguages;
    static Dictionary<string, string[]> mRows;

    // The language the texts are given in, e.g. "en" or "fr".
    public static string language {
        get { return mLanguage; }
        set { mLanguage = value; }
    }

    // The text for the key in the current language, or the key itself when there is none.
    public static string Get(string key) {
        if (key == null) {
            return null;
        }
        Load();
        string[] row;
        if (mRows == null || !mRows.TryGetValue(key, out row)) {
            return key;
        }
        int column = LanguageColumn();
        if (column < row.Length && row[column].Length > 0) {
            return row[column];
        }
        return key;
    }

    // The column named by the language (exactly, else by its start, as "fr" for "French"); the
    // first language column if none matches.
    static int LanguageColumn() {
        if (mLanguages == null || string.IsNullOrEmpty(mLanguage)) {
            return 0;
        }
        for (int i = 0; i < mLanguages.Length; i++) {
            if (string.Equals(mLanguages[i], mLanguage, StringComparison.OrdinalIgnoreCase)) {
                return i;
            }
        }
        for (int i = 0; i < mLanguages.Length; i++) {
            if (mLanguages[i].StartsWith(mLanguage, StringComparison.OrdinalIgnoreCase)) {
                return i;
            }
        }
        return 0;
    }

    static void Load() {
        if (mLoaded) {
            return;
        }
        mLoaded = true;
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null || string.IsNullOrEmpty(asset.text)) {
            return;
        }
        string[] lines = asset.text.Replace("\r\n", "\n").Split('\n');
        if (lines.Length == 0) {
            return;
        }
        string[] header = SplitCsv(lines[0]);
        mLanguages = new string[Math.Max(header.Length - 1, 0)];
        Array.Copy(header, 1, mLanguages, 0, mLanguages.Length);
        mRows = new Dictionary<string, string[]>();
        for (int i = 1; i < lines.Length; i++) {
            if (lines[i].Length == 0) {
                continue;
            }
            string[] cells = SplitCsv(lines[i]);
            string[] texts = new string[cells.Length - 1];
            Array.Copy(cells, 1, texts, 0, texts.Length);
            mRows[cells[0]] = texts;
        }
    }

    // One line of comma-separated cells; a cell in double quotes may hold commas, "" is a quote
    // and \n a line break.
    static string[] SplitCsv(string line) {
        List<string> cells = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++) {
            char c = line[i];
            if (quoted) {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') {
                    cell.Append('"');
                    i++;
                } else if (c == '"') {
                    quoted = false;
                } else {
                    cell.Append(c);
                }
            } else if (c == '"') {
                quoted = true;
            } else if (c == ',') {
                cells.Add(cell.ToString());
                cell.Length = 0;
            } else {
                cell.Append(c);
            }
        }
        cells.Add(cell.ToString());
        for (int i = 0; i < cells.Count; i++) {
            cells[i] = cells[i].Replace("\\n", "\n");
        }
        return cells.ToArray();
    }
}
