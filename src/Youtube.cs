/*
 * MonoBehaviour bridge to YTPluginApi: playYoutube forwards the video id, CloseYouTube only logs,
 * and changeAudioListeners pauses or resumes all Unity audio.
 */
using UnityEngine;

public class Youtube : MonoBehaviour
{
    public Youtube()
    { }

    //--player
    public void playYoutube(string youtubeId)
    {
        YTPluginApi.playYoutube(youtubeId);
    }

    public void CloseYouTube(string message)
    {
        Debug.Log("Close youtube");
    }

    private void changeAudioListeners(bool paused)
    {
        Debug.LogFormat("Audio listener pause: {0}", paused);
        AudioListener.pause = paused;
    }
}
