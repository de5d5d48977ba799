using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Panels.Transition
{
    /// <summary>
    /// The bottom panel of transition buttons.
    /// </summary>
    public class TransitionPanel : MonoBehaviour
    {
    }

    /// <summary>
    /// A button of a transition panel or a filter list: its mark shows while selected, and with the
    /// monochrome effect its images are grey while it is not.
    /// </summary>
    public class TransitionSubbutton : MonoBehaviour
    {
        private static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f, 1f);

        [SerializeField] private GameObject _selectedMark;
        [SerializeField] private Image[] _images;

        private bool _monochrome;
        private Color[] _colors;

        public bool isSelected { get; private set; }

        public void changeSelected(bool selected)
        {
            isSelected = selected;
            if (_selectedMark != null) _selectedMark.SetActive(selected);
            applyColors();
        }

        public void initMonoChromeEffect()
        {
            if (_images == null) return;
            _monochrome = true;
            _colors = new Color[_images.Length];
            for (int i = 0; i < _images.Length; i++)
                if (_images[i] != null) _colors[i] = _images[i].color;
            applyColors();
        }

        private void applyColors()
        {
            if (!_monochrome) return;
            for (int i = 0; i < _images.Length; i++)
                if (_images[i] != null) _images[i].color = isSelected ? _colors[i] : Grey;
        }
    }
}
