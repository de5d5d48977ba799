using System.Collections.Generic;

namespace GameGUI.ScreenManagement
{
    /// <summary>
    /// One entry of the screen stack: the screen's name and the scenes it was opened with.
    /// </summary>
    public class ScreenInstanceData
    {
        public string name;
        public string condition;
        public string[] parameters;
        public string logicScene;
        public string environmentScene;
        public string sharedScene;
        public string childEnvironmentScene;

        public IEnumerable<string> scenes
        {
            get
            {
                foreach (var scene in new[] { logicScene, environmentScene, sharedScene, childEnvironmentScene })
                    if (!string.IsNullOrEmpty(scene)) yield return scene;
            }
        }
    }
}
