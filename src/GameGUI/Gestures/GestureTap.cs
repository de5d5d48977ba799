using Game.Battle;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameGUI
{
	/// <summary>
	/// The plainest attack gesture: a touch on it while its time runs completes it with 1 (a hit); its time running out,
	/// or its stop, completes it with 0 (a miss). Its default time is the battle parameters' duration for its name, where
	/// they give one.
	/// </summary>
	public class GestureTap : SpecialGesture, IPointerClickHandler
	{
		private const float DefaultDuration = 3f;

		private readonly LazyInjection<IBattleParameters> _battleParameters = new LazyInjection<IBattleParameters>();

		public override float getDefaultDuration
		{
			get
			{
				GestureSettings settings;
				if (_battleParameters.instance.parameters.gestures.TryGetValue(name.Replace("(Clone)", string.Empty), out settings) && settings.duration.HasValue)
					return settings.duration.Value;
				return DefaultDuration;
			}
		}

		public override void stopGesture()
		{
			complete(0, null, failParticle);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			complete(1, null, successParticle);
		}
	}
}
