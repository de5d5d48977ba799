/*
 * MonoBehaviour whose reconnect restarts the game with reason "phone_message" and ignores the
 * message text it receives.
 */
using UnityEngine;
using Thirdparty;
using Game;


public class PhoneUtilityInitializer : MonoBehaviour
{
    public PhoneUtilityInitializer()
    {}

    public void reconnect(string msg)
    {
        var gameController = TheGame.ioc.getClass<IGameController>();
        gameController.restartTheGame(false, "phone_message", 0);
    }
}
