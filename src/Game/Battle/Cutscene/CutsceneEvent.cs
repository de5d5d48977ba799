using System;
using CinemaDirector;
using UnityEngine;

/// <summary>
/// An event on a battle cutscene's timeline: Trigger runs when the cutscene's running time
/// reaches Firetime, End when it passes Firetime + Duration; a rewound cutscene fires them again.
/// </summary>
public abstract class CutsceneEvent : MonoBehaviour
{
    public float Firetime;
    public float Duration;

    private Cutscene _cutscene;
    private bool _triggered;
    private bool _ended;

    private void Update()
    {
        if (_cutscene == null)
            _cutscene = GetComponentInParent<Cutscene>();
        if (_cutscene == null)
            return;
        float time = _cutscene.RunningTime;
        if (time < Firetime)
        {
            _triggered = _ended = false;
            return;
        }
        if (!_triggered)
        {
            _triggered = true;
            Trigger();
        }
        if (!_ended && time >= Firetime + Duration)
        {
            _ended = true;
            End();
        }
    }

    public abstract void Trigger();

    public virtual void End()
    {
    }
}

/// <summary>
/// Shows a gesture over the battle; its end hides it.
/// </summary>
public class ShowGestureGlobal : CutsceneEvent
{
    public static event Action<string, Data.Battle.GestureChangedMeta, bool> onShowGesture;
    public static event Action onHideGesture;

    public string gestureName;
    public Data.Battle.GestureChangedMeta meta = new Data.Battle.GestureChangedMeta();
    public bool isLast;

    public override void Trigger()
    {
        if (onShowGesture != null)
            onShowGesture(gestureName, meta, isLast);
    }

    public override void End()
    {
        if (onHideGesture != null)
            onHideGesture();
    }
}

/// <summary>
/// The moment the step's damage shows.
/// </summary>
public class HeroDamage : CutsceneEvent
{
    public static event Action onHeroDamaged;

    public override void Trigger()
    {
        if (onHeroDamaged != null)
            onHeroDamaged();
    }
}

/// <summary>
/// Gives the hero at a cutscene position another weapon.
/// </summary>
public class HeroChangeWeapon : CutsceneEvent
{
    public static event Action<string, string> onChangeWeapon;

    public string heroPosition;
    public string weaponName;

    public override void Trigger()
    {
        if (onChangeWeapon != null)
            onChangeWeapon(heroPosition, weaponName);
    }
}

/// <summary>
/// Shows or hides the right and left weapons of the hero at a cutscene position.
/// </summary>
public class ChangeWeaponVisible : CutsceneEvent
{
    public static event Action<string, bool, bool> onChangeWeaponVisible;

    public string heroPosition;
    public bool showRight = true;
    public bool showLeft = true;

    public override void Trigger()
    {
        if (onChangeWeaponVisible != null)
            onChangeWeaponVisible(heroPosition, showRight, showLeft);
    }
}

/// <summary>
/// Offers the tactics; its end is the choice's timeout.
/// </summary>
public class ShowTactics : CutsceneEvent
{
    public static event Action onShowTactics;
    public static event Action onHideTactics;

    public override void Trigger()
    {
        if (onShowTactics != null)
            onShowTactics();
    }

    public override void End()
    {
        if (onHideTactics != null)
            onHideTactics();
    }
}

public class ShowCurrentTactic : CutsceneEvent
{
    public static event Action onShowCurrentTactic;

    public override void Trigger()
    {
        if (onShowCurrentTactic != null)
            onShowCurrentTactic();
    }
}

/// <summary>
/// Shakes the camera; onlyOnCrit limits it to crit steps.
/// </summary>
public class CameraShake : CutsceneEvent
{
    public static event Func<bool> onCheckCrit;

    public bool onlyOnCrit;
    public BattleCameraShaker shaker;

    public override void Trigger()
    {
        if (onlyOnCrit && (onCheckCrit == null || !onCheckCrit()))
            return;
        if (shaker != null)
            shaker.startShake();
    }
}

/// <summary>
/// Plays an animation state; with turnOffOnDeath it is skipped for a dead hero at heroPosition.
/// </summary>
public class PlayAnimationEvent : CutsceneEvent
{
    public static event Func<string, bool, bool> onCheckEnabled;

    public string heroPosition;
    public bool turnOffOnDeath;
    public Animator animator;
    public string stateName;

    public override void Trigger()
    {
        if (onCheckEnabled != null && !onCheckEnabled(heroPosition, turnOffOnDeath))
            return;
        if (animator != null)
            animator.Play(stateName);
    }
}

/// <summary>
/// Fires a sound event; with heroPosition set, the event belongs to that hero's sound group.
/// </summary>
public class PlayAudio : CutsceneEvent
{
    public static event Func<string, string> onGetHeroSoundGroups;

    public string heroPosition;
    public string eventName;

    public override void Trigger()
    {
        string name = eventName;
        if (!string.IsNullOrEmpty(heroPosition) && onGetHeroSoundGroups != null)
        {
            string group = onGetHeroSoundGroups(heroPosition);
            if (!string.IsNullOrEmpty(group))
                name = string.Format("{0}_{1}", group.Split(';')[0], eventName);
        }
        AudioHelper.fireAudioEvent(name, AudioHelper.AudioEventType.General);
    }
}

/// <summary>
/// Spawns a particle on a hero's bone (or weapon) or on itself; the battle does the spawning
/// and hands the particle back through setParticle, and the event's end removes it.
/// </summary>
public class ActivateParticle : CutsceneEvent
{
    public static event Action<ActivateParticle> onPlayParticle;

    public Transform hero;
    public string boneName;
    public bool isWeapon;
    public string weaponName;
    public ParticleSystem particlePrefab;
    public Vector3 offsetPosition;
    public Vector3 offsetRotation;
    public bool isRotate;

    private GameObject _particle;

    public override void Trigger()
    {
        if (onPlayParticle != null)
            onPlayParticle(this);
    }

    public void setParticle(GameObject particle)
    {
        _particle = particle;
    }

    public override void End()
    {
        if (_particle != null && Duration > 0)
            Destroy(_particle);
        _particle = null;
    }
}
