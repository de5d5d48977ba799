// Plug-in stand-in (stubs/Plugins/Facebook): the Facebook SDK. The project's files name these
// namespaces in using lines only and call none of their members.
namespace Facebook.Unity { }
namespace Facebook.Data { }
namespace Facebook.MiniJSON { }
