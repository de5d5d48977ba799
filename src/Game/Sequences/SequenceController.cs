using System;
using System.Collections.Generic;
using CinemaDirector;
using Game.Battle;
using UnityEngine;

namespace Game.Sequences
{
	/// <summary>
	/// Plays a cutscene sequence shot by shot: the battle prepares each shot, picks the socket that
	/// leads on when a shot ends and the shot among the socket's links; a QTE shot holds at its end
	/// until the gesture is done. Shots run on the CutscenePlayer, frame by frame.
	/// </summary>
	public class SequenceController
	{
		private const string LogTag = "SequenceController";
		private const float SlowmoScale = 0.5f;

		public event Action onSequenceEnd;
		public event Action<SequenceShotBase> onPrepareShot;
		public event Action<SequenceShotBase> onShotEnd;
		public event Func<SequenceShot, int> onGetNextSocketId;
		public event Func<List<SequenceShot>, int> onGetNextShot;
		public event Action onLastShot;

		private readonly ILog _log;
		private readonly ISequenceLoader _sequenceLoader;
		private readonly RandomWithChance _random;
		private readonly Dictionary<string, HeroController> _heroesByPosition = new Dictionary<string, HeroController>();
		private CutscenePlayer _player;
		private CutsceneSequence _sequence;
		private SequenceShotBase _shot;
		private Cutscene _cutscene;
		private float _length;
		private float _timescale = 1f;
		private float _speed = 1f;
		private bool _isLogShots;
		private bool _isQTEScene;
		private bool _isSlowmo;
		private bool _isPaused;
		private bool _stopRequested;
		private float? _stopAt;

		public SequenceController(ILog log, ISequenceLoader sequenceLoader, RandomWithChance random)
		{
			_log = log;
			_sequenceLoader = sequenceLoader;
			_random = random;
		}

		public bool isFirstShot { get; private set; }

		/// <summary>
		/// timescale is the battle's cutscene speed; isLogShots logs every shot played.
		/// </summary>
		public void init(bool isLogShots, float timescale)
		{
			_isLogShots = isLogShots;
			_timescale = timescale;
			if (_player == null)
				_player = new GameObject("CutscenePlayer").AddComponent<CutscenePlayer>();
			_player.onUpdate += update;
		}

		public void shutdown()
		{
			_sequence = null;
			endShot();
			if (_player != null)
			{
				_player.onUpdate -= update;
				UnityEngine.Object.Destroy(_player.gameObject);
				_player = null;
			}
		}

		public void playSequence(CutsceneSequence sequence)
		{
			endShot();
			_sequence = sequence;
			_stopRequested = false;
			isFirstShot = true;
			List<SequenceShotBase> shots = sequence.shots;
			SequenceShotBase first = pickShot(shots);
			if (first == null)
				endSequence();
			else
				playShot(first);
		}

		public void prepareHero(HeroController hero, string internalHeroName)
		{
			_heroesByPosition[internalHeroName] = hero;
			Transform position = _cutscene != null ? Platform.SceneUtils.findChildRecursive(_cutscene.transform, internalHeroName) : null;
			if (position != null)
			{
				hero.transform.SetParent(position, false);
				hero.transform.localPosition = Vector3.zero;
			}
			hero.gameObject.SetActive(true);
		}

		public HeroController getHeroByPosition(string heroPosition)
		{
			HeroController hero;
			return _heroesByPosition.TryGetValue(heroPosition, out hero) ? hero : null;
		}

		/// <summary>
		/// While a QTE scene waits for its gesture the shot holds at its end.
		/// </summary>
		public void prepareGesture(bool isQTEScene)
		{
			_isQTEScene = isQTEScene;
		}

		public void prepareSlowmo(bool isPlayer, bool enable)
		{
			_isSlowmo = enable && isPlayer;
		}

		public void turnOffCurrentQTESlowmo()
		{
			_isSlowmo = false;
		}

		/// <summary>
		/// Of the shot's objects named after a cutscene type, only the one of this type is shown.
		/// </summary>
		public void prepareShotWithType(CutsceneObjectType type)
		{
			if (_cutscene == null)
				return;
			foreach (Transform child in _cutscene.GetComponentsInChildren<Transform>(true))
				if (child != _cutscene.transform && Enum.IsDefined(typeof(CutsceneObjectType), child.name))
					child.gameObject.SetActive(child.name == type.ToString());
		}

		public void stopSequence()
		{
			_stopRequested = true;
			if (_shot != null)
				finishShot();
		}

		public void pauseShot()
		{
			_isPaused = true;
		}

		public void resumeShot()
		{
			_isPaused = false;
		}

		public void setSpeed(float speed)
		{
			_speed = speed;
		}

		public void stopShotwithDelay(float delay)
		{
			if (_shot != null && _cutscene != null)
				_stopAt = Math.Min(_length, _cutscene.RunningTime + delay);
		}

		private void update(float deltaTime)
		{
			if (_shot == null || _isPaused)
				return;
			float end = _stopAt ?? _length;
			float time = _cutscene != null ? _cutscene.RunningTime : 0f;
			time = Math.Min(end, time + deltaTime * _speed * _timescale * (_isSlowmo ? SlowmoScale : 1f));
			if (_cutscene != null)
				_cutscene.RunningTime = time;
			if (time >= end && (!_isQTEScene || _stopAt.HasValue))
				finishShot();
		}

		private void playShot(SequenceShotBase shot)
		{
			_shot = shot;
			_stopAt = null;
			_isQTEScene = false;
			_cutscene = _sequenceLoader.getShot(shot.shotPath);
			_length = 0f;
			if (_cutscene != null)
			{
				_cutscene.gameObject.SetActive(true);
				_cutscene.RunningTime = 0f;
				foreach (CinemaShot cinemaShot in _cutscene.GetComponentsInChildren<CinemaShot>(true))
					_length = Math.Max(_length, cinemaShot.Firetime + cinemaShot.Duration);
				foreach (CutsceneEvent cutsceneEvent in _cutscene.GetComponentsInChildren<CutsceneEvent>(true))
					_length = Math.Max(_length, cutsceneEvent.Firetime + cutsceneEvent.Duration);
			}
			if (_isLogShots)
				_log.LogFormat(LogTag, "{0}: shot {1} ({2} s)", _sequence.name, shot.shotPath, _length);
			_player.startShot();
			if (onPrepareShot != null)
				onPrepareShot(shot);
		}

		/// <summary>
		/// Ends the shot and goes on through the socket the battle picks, or ends the sequence.
		/// </summary>
		private void finishShot()
		{
			SequenceShotBase ended = _shot;
			endShot();
			if (onShotEnd != null)
				onShotEnd(ended);
			int socket = 0;
			if (!_stopRequested && onGetNextSocketId != null)
				socket = onGetNextSocketId(ended as SequenceShot);
			List<SequenceShotBase> links;
			SequenceShotBase next = null;
			if (!_stopRequested && ended.links.TryGetValue(socket.ToString(), out links))
				next = pickShot(links);
			if (next == null)
			{
				endSequence();
				return;
			}
			isFirstShot = false;
			playShot(next);
		}

		/// <summary>
		/// The battle may name the shot; otherwise the first whose chance came up, else the first.
		/// </summary>
		private SequenceShotBase pickShot(List<SequenceShotBase> shots)
		{
			if (shots == null || shots.Count == 0)
				return null;
			int index = onGetNextShot != null ? onGetNextShot(shots.ConvertAll(shot => shot as SequenceShot)) : -1;
			if (index >= 0 && index < shots.Count)
				return shots[index];
			SequenceShotBase lucky = shots.Find(shot => !(shot is SequenceShot) || ((SequenceShot)shot).isChanceSuccess);
			return lucky ?? shots[_random.Next(shots.Count)];
		}

		private void endShot()
		{
			if (_cutscene != null)
				_cutscene.gameObject.SetActive(false);
			_cutscene = null;
			_shot = null;
			_heroesByPosition.Clear();
		}

		private void endSequence()
		{
			_stopRequested = false;
			if (onLastShot != null)
				onLastShot();
			if (onSequenceEnd != null)
				onSequenceEnd();
		}
	}
}
