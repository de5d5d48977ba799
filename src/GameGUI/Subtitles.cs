/*
 * Sets the subtitle text and toggles the Animator's "Show" flag so the animation controls its
 * appearance.
 */
using UnityEngine;
using TMPro;
namespace GameGUI
{
    public class Subtitles : GUIView
    {
        public Animator animator;
        public TextMeshProUGUI textGO;

        public void show(string text)
        {            
            textGO.text = text;
            animator.SetBool("Show", true);
        }

        public void hide()
        {
            animator.SetBool("Show", false);
        }
    }
}
