// Plug-in stand-in (stubs/Plugins/YTPluginApi): the native YouTube player plug-in; nothing is played.
using UnityEngine;

public static class YTPluginApi {
    public static void playYoutube(string youtubeId) {
        Debug.Log("YTPluginApi: play " + youtubeId);
    }
}
