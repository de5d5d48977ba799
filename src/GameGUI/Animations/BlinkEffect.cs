/*
 * Sweeps this element across its parent again and again with a pause between passes, and hides it
 * while the nearest CanvasGroup is not interactable. Update starts the loop whenever it is not
 * running. The coroutine repeats a sweep plus a fixed pause, measured in real time, until _active
 * is cleared by OnDisable or by the group turning non-interactable.
 */
using UnityEngine;
using System.Collections;
using Platform;
using UnityEngine.UI;

namespace GameGUI.Animations
{
    public class BlinkEffect : MonoBehaviour
    {
        private RectTransform _selfRectTransform;
        private CanvasGroup _parentCanvasGroup;

        private bool _active;
        private const float Pause = 3f;
        private const int MovePerSecond = 3000;

        private void Start()
        {
            _selfRectTransform = GetComponent<RectTransform>();
            _parentCanvasGroup = GetComponentInParent<CanvasGroup>();
        }

        private void OnDisable()
        {
            _active = false;
        }

        private void Update()
        {
            if (_parentCanvasGroup != null && !_parentCanvasGroup.interactable)
            {
                if (_active)
                {
                    iTween.Stop(gameObject);
                    _active = false;
                }
                GetComponent<Image>().enabled = false;

                return;
            }

            // The coroutine sets _active before its first yield, so Update never starts a second
            // loop.
            if (!_active)
            {
                StartCoroutine(animationCoroutine());
            }
        }

        private IEnumerator animationCoroutine()
        {
            _active = true;
            while (_active)
            {
                GetComponent<Image>().enabled = true;
                var nextLoopTime = Time.realtimeSinceStartup + animate() + Pause;
                while (Time.realtimeSinceStartup < nextLoopTime)
                {
                    if (!_active)
                    {
                        yield break;
                    }
                    yield return null;
                }
            }
        }
		
        private float animate()
        {
            _selfRectTransform.anchoredPosition = Vector2.zero;
            // The distance is the parent's width plus the element's own, so the element crosses
            // completely: 400 + 200 = 600 pixels at 3000 per second take 0.2 s, or a 3.2 s cycle
            // with the pause.
            var length = transform.parent.GetComponent<RectTransform>().rect.width + _selfRectTransform.rect.width;
            var time = length / MovePerSecond;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", length, "time", time, "onUpdate", "updateAnchoredPosition", "ignoreTimeScale", true));
            return time;
        }

        private void updateAnchoredPosition(float xPos)
        {
            _selfRectTransform.anchoredPosition = new Vector2(xPos, 0);
        }
    }
}
