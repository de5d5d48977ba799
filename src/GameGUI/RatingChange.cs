/*
 * Animates a rating change. The Animator drives an "ApplyPercent" parameter, and each frame the
 * displayed rating and the remaining difference are interpolated from it until applyComplete fixes
 * the final value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public class RatingChange : GUIView
    {
        public Text currentRatingText;
        public Text ratingChangeText;
        public Animator animator;
        /// <summary>
        /// When set, Start feeds in a sample drop from 1234 to 1233.
        /// </summary>
        public bool test;

        private int _currentRating;
        private int _ratingChange;
        private bool _isComplete;

        void Start()
        {
            if (test)
            {
                init(1234, 1233);
            }
        }

        /// <summary>
        /// Positive changes get an explicit "+"; negative ones keep their own minus sign, and zero
        /// shows "0".
        /// </summary>
        public void init(int currentRating, int newRating)
        {
            _currentRating = currentRating;
            _ratingChange = newRating - currentRating;

            currentRatingText.text = _currentRating.ToString();
            ratingChangeText.text = string.Format("{0}{1}", _ratingChange > 0 ? "+" : string.Empty, _ratingChange);

            _isComplete = false;
            // Resetting ApplyPercent to zero keeps Update idle until the animation begins to raise
            // it.
            animator.SetFloat("ApplyPercent", 0f);
            animator.SetBool("IsPositive", _ratingChange > 0);
            animator.SetTrigger("Show");
        }

        void Update()
        {
            var percent = animator.GetFloat("ApplyPercent");

            if (_isComplete || percent <= 0f)
            {
                return;
            }

            // The cast truncates toward zero. For example, with a change of +50 at 0.5 the rating
            // shows current+25 and the label "+25"; with a change of -7 at 0.5 it gives -3.
            var currentChange = (int)(percent * _ratingChange);

            currentRatingText.text = (_currentRating + currentChange).ToString();

            if (_ratingChange - currentChange != 0)
            {
                ratingChangeText.text = string.Format("{0}{1}", _ratingChange > 0 ? "+" : string.Empty, _ratingChange - currentChange);
            }
            else
            {
                // Once the whole change has been applied, the difference label is hidden instead
                // of showing "0".
                ratingChangeText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sets _isComplete so that Update stops overwriting the final rating.
        /// </summary>
        public void applyComplete()
        {
            _isComplete = true;

            currentRatingText.text = (_currentRating + _ratingChange).ToString();
            ratingChangeText.gameObject.SetActive(false);
        }

        public void hideComplete()
        {
            Destroy(gameObject);
        }
    }
}
