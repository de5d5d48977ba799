/*
 * Opens the test battle screen at start through the IoC GUI manager.
 */
using GameGUI;
using UnityEngine;

public class TestBattleStandalone : MonoBehaviour
{
  private void Start()
  {
    var _guiManager = TheGame.ioc.getClass<IGUIManager>(false);
    _guiManager.openScreen<TestBattleScene>(string.Empty);
  }
}
