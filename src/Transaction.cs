/*
 * Animator state behaviour that slides the animated RectTransform from its anchored position at
 * state entry toward the newPosition of a TransactionAnimatorHelper on the same object. The
 * helper's transactionAmount is the blend factor on each update, and exit snaps the object to the
 * target.
 */
using UnityEngine;

public class Transaction : StateMachineBehaviour {
	private RectTransform _rectTransform;

	private Vector3 _startPosition;
	private Vector3 _endPosition;

	private TransactionAnimatorHelper _transactionHelper;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		_rectTransform = animator.GetComponent<RectTransform>();
		_startPosition = _rectTransform.anchoredPosition;

		_transactionHelper = animator.GetComponent<TransactionAnimatorHelper>();

		if (_transactionHelper != null) {
			_endPosition = _transactionHelper.newPosition;
		}
		else {
			// Without a helper the end equals the start, so exit leaves the position unchanged.
			_endPosition = _startPosition;
		}
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (_transactionHelper == null) {
			return;
		}
		_rectTransform.anchoredPosition = Vector3.Lerp(_startPosition, _endPosition, _transactionHelper.transactionAmount);
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		_rectTransform.anchoredPosition = _endPosition;
	}
}
