// Plug-in stand-in (stubs/Plugins/Firebase): the Firebase SDK. The project's files name this
// namespace in a using line only and call none of its members.
namespace Firebase.Analytics { }
