// Plug-in stand-in (stubs/Plugins/UniPasteBoard): the UniPasteBoard clipboard plug-in, keeping the
// copied text in the process.
namespace Core.Utilities.UniPasteBoard {
    public static class UniPasteBoard {
        public static string clipBoardString { get; private set; }

        public static void SetClipBoardString(string text) {
            clipBoardString = text;
        }
    }
}
