/*
 * Builds an error report form from device, user and version data plus caller-supplied name and
 * value pairs, and posts it with a UnityWebRequest. A coroutine needs a MonoBehaviour to run on,
 * so each call creates a GameObject carrying an empty FlogsSender component and starts the upload
 * there. When the request ends, the coroutine destroys a GameObject found by the sender name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Platform;

public class FlogsSendedData
{
  public int registerSended;
  public int startSended;
}

public static class Flogs
{
  private const string SenderName = "FlogsSender";

  public enum Type { Error }

  /// <summary>
  /// Forwards to SendErrorToFlog; the type argument has no effect on the report.
  /// </summary>
  public static void SendToFlog(Type type, string errorType, params string[] additionalData)
  {
    SendErrorToFlog(errorType, additionalData);
  }

  public static void SendErrorToFlog(string errorType, params string[] additionalData)
  {
    IPlatformStuff platformStuff = TheGame.ioc.getClass<IPlatformStuff>();
    Game.IUserIdentification _userIdentification = TheGame.ioc.getClass<Game.IUserIdentification>();
    Game.IGameController _gameController = TheGame.ioc.getClass<Game.IGameController>();
    Core.ISettings settings = TheGame.ioc.getClass<Core.ISettings>();
    // The URL gets a question mark and a random float from 0 to 1 appended, e.g. a query of
    // 0.4372; a null flogsUrl falls back to the built-in address.
    string url = (settings.serverConfigurations.configurations[settings.serverConfigurationName].flogsUrl ?? "https://flogs.example/addlog") + "?" + UnityEngine.Random.Range(0f, 1f);
    
    WWWForm form = new WWWForm();

    string deviceId = platformStuff.getDeviceId();
    // Until the game controller has a user id, the device id is sent as user_id.
    form.AddField("user_id", String.IsNullOrEmpty(_gameController.userId) ? deviceId : _gameController.userId);
    form.AddField("client_id", deviceId);
    form.AddField("username", _userIdentification.getUserId());
    form.AddField("version", platformStuff.version);
    form.AddField("project", "Pirates");
    form.AddField("browser", UnityEngine.SystemInfo.operatingSystem);
    form.AddField("type", errorType);
    form.AddField("ident", deviceId);
    
    List<string> additionalFields = new List<string>() {
      "Device ID", deviceId,
      "Locale", platformStuff.getCurrentLocale(),
      "Version", platformStuff.version.ToString(),
      "OS", SystemInfo.operatingSystem,
      "Device", SystemInfo.deviceModel,
      "LocalTime", DateTime.Now.ToLongTimeString(),
      "Offset", PhoneUtility.getLocalTimeOffset().ToString()
    };
    // additionalData is read as name, value pairs; an odd count logs an error and discards all of
    // it, leaving only the built-in pairs.
    if ( additionalData != null && additionalData.Length > 0)
    {
      if(additionalData.Length % 2 != 0)
      {
        TheGame.ioc.getClass<ILog>().LogErrorFormat("Flogs", "Additional data count must be a multiple of 2. Flog type: {0}", errorType);
      }
      else
      {
        additionalFields.AddRange(additionalData);  
      }
    }
      
    string logString = String.Empty;
    // Each pair becomes one line, e.g. Locale and en give the line "Locale: en" followed by a
    // newline; with an even count no entry is skipped.
    for(int i = 0; i < additionalFields.Count / 2; i++)
    {
      logString += String.Format("{0}: {1}\n", additionalFields[i * 2], additionalFields[i * 2 + 1]);
    }
    form.AddField("log", logString);
    var go = new UnityEngine.GameObject(SenderName);
    var fs = go.AddComponent<FlogsSender>();
    fs.StartCoroutine(sendForm(url, form, errorType));
  }

  private static IEnumerator sendForm(string url, WWWForm form, string type = "") {
    var www = UnityEngine.Networking.UnityWebRequest.Post(url, form);

    // Send yields until the request finishes, and the log line and cleanup below run whatever the
    // outcome.
    yield return www.Send();

    UnityEngine.Debug.LogFormat("Flogs with event {0} send on {1}", type, url);

    var flogsSender = UnityEngine.GameObject.Find(SenderName);
    if(flogsSender != null)
    {
      UnityEngine.GameObject.Destroy(flogsSender);
    }
  }
}

public class FlogsSender : UnityEngine.MonoBehaviour {
    public FlogsSender() {
        
    }
}
