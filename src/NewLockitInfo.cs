using System.Collections.Generic;

// The language table: key -> locale ("en-US") -> text.
public class NewLockitInfo
{
    private const string DefaultLocale = "en-US";
    private readonly Dictionary<string, Dictionary<string, string>> m_table;
    private readonly string m_currentLocale;

    public NewLockitInfo(Dictionary<string, Dictionary<string, string>> table, string currentLocale)
    {
        m_table = table;
        m_currentLocale = string.IsNullOrEmpty(currentLocale) ? DefaultLocale : currentLocale;
    }

    // A null locale is the current one. Falls back to another locale of the same language, then
    // to English; an unknown key throws.
    public string this[string key, string locale]
    {
        get
        {
            Dictionary<string, string> row = m_table[key];
            locale = locale ?? m_currentLocale;
            string text;
            if (row.TryGetValue(locale, out text))
            {
                return text;
            }
            string language = locale.Split('-', '_')[0] + "-";
            foreach (KeyValuePair<string, string> cell in row)
            {
                if (cell.Key.StartsWith(language))
                {
                    return cell.Value;
                }
            }
            return row[DefaultLocale];
        }
    }
}
