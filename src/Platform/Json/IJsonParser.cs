/*
 * Declares JSON conversion from any object to a string, and from a string back to a caller-chosen
 * type T.
 */
namespace Platform.Json {
    public interface IJsonParser {
        string serialize(object item);
        T deserialize<T>(string json);
    }
}
