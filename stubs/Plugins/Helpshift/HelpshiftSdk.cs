// Plug-in stand-in (stubs/Plugins/Helpshift): the Helpshift support SDK. There is no support desk
// here: the stand-in keeps the metadata and logs what it would show.
using System.Collections.Generic;
using UnityEngine;

namespace Helpshift {
    public class HelpshiftSdk {
        private static readonly HelpshiftSdk _instance = new HelpshiftSdk();
        private Dictionary<string, object> _metaData = new Dictionary<string, object>();

        public static HelpshiftSdk getInstance() {
            return _instance;
        }

        public void updateMetaData(Dictionary<string, object> metaData) {
            _metaData = metaData;
        }

        public void showSingleFAQ(string faqId) {
            Debug.Log("Helpshift: FAQ " + faqId);
        }

        public void showConversation(Dictionary<string, object> config) {
            Debug.Log("Helpshift: conversation with " + _metaData.Count + " metadata entries");
        }

        public void onApplicationQuit() {
        }
    }
}
