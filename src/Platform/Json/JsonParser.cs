using Common;

namespace Platform.Json
{
    /// <summary>
    /// IJsonParser over JsonToDictionary: deserialize maps the parsed object onto a new T.
    /// </summary>
    public class JsonParser : IJsonParser
    {
        private readonly JsonToDictionary _json = new JsonToDictionary();

        public string serialize(object item)
        {
            return _json.serialize(item);
        }

        public T deserialize<T>(string json)
        {
            var dictionary = _json.parse(json);
            return dictionary == null ? default(T) : (T)MergeObjectUtility.asObject(dictionary, typeof(T));
        }
    }
}
