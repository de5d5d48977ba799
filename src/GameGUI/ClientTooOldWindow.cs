/*
 * A dialog with two buttons. One shows a help article through the Helpshift SDK, or opens the help
 * page in a browser when no SDK instance exists. The other opens the application's store page.
 */
using UnityEngine;

namespace GameGUI {
  public class ClientTooOldWindow : GUIDialog {
    [UnityEngine.SerializeField]
    private ButtonExtended _openHelpShiftButton;
    [UnityEngine.SerializeField]
    private ButtonExtended _openUrlButton;

    protected override void Awake() {
      base.Awake();

      // Removing the listeners that were added in code first means each button ends up with
      // exactly this one handler attached.
      _openHelpShiftButton.onClick.RemoveAllListeners();
      _openHelpShiftButton.onClick.AddListener(openHelpshiftUpdateHelpURL);

      _openUrlButton.onClick.RemoveAllListeners();
      _openUrlButton.onClick.AddListener(PhoneUtility.openApplicationInStore);
    }

    private void openHelpshiftUpdateHelpURL() {
      Helpshift.HelpshiftSdk helpshiftSdk = Helpshift.HelpshiftSdk.getInstance();
      if (helpshiftSdk != null) {
        // The common metadata is sent before the FAQ is shown, so the article view opens with the
        // current metadata.
        helpshiftSdk.updateMetaData(HelpshiftHelper.getCommonMetaData());
        helpshiftSdk.showSingleFAQ("102");
      } else {
        // Если нет хелпшифта, то открываем в браузере.
        PhoneUtility.openHelpshiftUpdateHelpURL();
      }
    }
  }
}
