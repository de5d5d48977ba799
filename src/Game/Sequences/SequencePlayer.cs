using UnityEngine;

namespace Game.Sequences
{
	/// <summary>Plays a cutscene sequence on its own, outside a battle (the sequence checker uses it).</summary>
	public class SequencePlayer : MonoBehaviour
	{
		public SequenceLoader sequenceLoader;

		private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
		private SequenceController _controller;

		public void playSequence(CutsceneSequence sequence)
		{
			if (_controller == null)
			{
				_controller = new SequenceController(_log.instance, sequenceLoader, new RandomWithChance(Random.Range(0, int.MaxValue)));
				_controller.init(true, 1f);
			}
			_controller.playSequence(sequence);
		}

		void OnDestroy()
		{
			if (_controller != null)
				_controller.shutdown();
		}
	}
}
