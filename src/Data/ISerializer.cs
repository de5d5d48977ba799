/*
 * String serialization contracts in two forms, one untyped over object and one generic over T.
 */
namespace Data
{
    public interface ISerializer
	{
		string serialize(object objectToSerialize);
		object deserialize(string serializedObject);
	}

	public interface ISerializer<T>
	{
		string serialize(T objectToSerialize);
		T deserialize(string serializedObject);
	}
}
