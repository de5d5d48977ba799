using System.Collections.Generic;

/// <summary>
/// JSON text to and from plain values: objects as Dictionary&lt;string, object&gt;, arrays as
/// List&lt;object&gt;, whole numbers as int (long when too big), other numbers as double.
/// </summary>
public interface IJsonToDictionary
{
    /// <summary>
    /// Null when the text is empty, malformed or not an object; silent skips the error log.
    /// </summary>
    Dictionary<string, object> parse(string json, bool silent = false);

    string serialize(object value);
}
