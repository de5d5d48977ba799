/*
 * Drives a hero model in the scene. It plays idle, talk and pose animations, moves weapon meshes
 * onto the hand bones, and shows or hides grade sub-objects according to an enhance level. In play
 * mode, Awake caches the direct children and records each renderer's branch and edge flutter
 * scales; Update then applies those shader values only while the chest bone's z rotation is
 * between 180 and 345 degrees. Enhance state flows from setEnhance or setWeapons into
 * updateEnhance, which builds the list of visible grades and applies it to the root and to the
 * first child of each weapon bone. The component also runs in edit mode, where Awake stops after
 * caching parts and Update does nothing.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using Common;
using Platform;

[ExecuteInEditMode]
public class HeroController : MonoBehaviour
{
    /// <summary>
    /// Marker value for animationCurrentTime; when playSetAnimation receives it, the clip starts at
    /// a random time.
    /// </summary>
    public const float RandomStartTime = -1f;

    public const string IdleAnimationPathFormat = "Animations/Idle/{0}";
    public const string PoseAnimationPathFormat = "Animations/Poses/{0}_pose";
    public const string BreatheAnimationPathFormat = "Animations/Poses/{0}_breath";

    private const string LogTag = "HeroController";
    /// <summary>
    /// Indices into both weaponsBonesName and the weapon array returned by the factory: 0 is the
    /// right hand and 1 is the left.
    /// </summary>
    private const int RightWeaponId = 0;
    private const int LeftWeaponId = 1;
    private const float BlinkItensity = 0.5f;

    public string audioGroup;
    [SerializeField]
    private string animationName;
    [SerializeField]
    private Transform chestBone;
    [SerializeField]
    private Vector3 chestBoneRotation;
    [SerializeField]
    private List<AnimationParameters> animationParameters;
    [SerializeField]
    private List<EnchaceShowSettings> enchaceShowSettings;

    
    public enum HeroType
    {
        Idle,
        BoosterScreen,
        Talk,
    }

    [Serializable]
    private class AnimationParameters
    {
        public HeroType type;
        public string rightHandWeaponName;
        public string leftHandWeaponName;
        /// <summary>
        /// Grades that stay visible whatever the enhance level once they are copied into
        /// _unenhancedGradesOverride. Zero entries are ignored.
        /// </summary>
        public int[] grades;
    }

    [Serializable]
    public class EnchaceShowSettings
    {
        [SerializeField]
        public int enhance;
        [SerializeField]
        public List<int> onGrades;
        [SerializeField]
        public List<int> offGrades;
    }

    /// <summary>
    /// Child object names for grades 1 to 4; setTargetEnhance maps index i to grade i + 1.
    /// </summary>
    private readonly string[] gradesName = new string[] { "Grade1", "Grade2", "Grade3", "Grade4" };

    private readonly string pelvisName = "pelvis";
    private readonly string[] weaponsBonesName = new string[] { "r_weapon", "l_weapon" };
    private readonly Color PlayerColor = new Color(0.18f, 0.27f, 0.47f);
    private readonly Color EnemyColor = new Color(0.47f, 0.18f, 0.18f);
    private readonly Color NeutralColor = new Color(1, 1, 1);

    private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
    private readonly LazyInjection<IWeaponsFactory> _weaponsFactory = new LazyInjection<IWeaponsFactory>();
    private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

    private Animation _animation;
    private Transform[] _weaponBones;
    private Transform _pelvis;
    private int _enhanceLevel;

    /// <summary>
    /// Null until a BoosterScreen entry is played; after that, its grades are kept visible at every
    /// enhance level.
    /// </summary>
    private int[] _unenhancedGradesOverride;
    /// <summary>
    /// Direct children of the root, captured once in Awake. The renderer scan, the pelvis lookup
    /// and hideHero all work from this array.
    /// </summary>
    private Transform[] _heroParts;

    /// <summary>
    /// Renderer object name mapped to the original branch flutter scale, filled in Awake. Renderers
    /// that share a name overwrite each other's entry.
    /// </summary>
    private Dictionary<string, float> _brancheScales = new Dictionary<string, float>();
    private Dictionary<string, float> _edgeScale = new Dictionary<string, float>();

    private Renderer[] _meshRenders = new Renderer[0];

    /// <summary>
    /// Playback time of the clip assigned as animation.clip, or null when nothing is playing or no
    /// clip is set.
    /// </summary>
    public float? playingClipTime { get { return animation.clip != null && animation.isPlaying ? animation[animation.clip.name].time : (float?)null; } }
    private Animation animation { get { if (_animation == null) { _animation = GetComponent<Animation>(); } return _animation; } }

    /// <summary>
    /// Looks up each bone by name on first use and caches the result. An entry is null when its
    /// bone cannot be found.
    /// </summary>
    private Transform[] weaponsBones
    {
        get
        {
            if (_weaponBones == null)
            {
                _weaponBones = new Transform[weaponsBonesName.Length];
                for (int i = 0; i < weaponsBonesName.Length; i++)
                {
                    _weaponBones[i] = transform.findChildRecursive(weaponsBonesName[i]);
                }
            }
            return _weaponBones;
        }
    }

    /// <summary>
    /// Searches only the direct children cached in Awake. A null result is not cached, so the
    /// search runs again on the next read.
    /// </summary>
    public Transform pelvis
    {
        get
        {
            if (_pelvis == null)
            {
                _pelvis = Array.Find(_heroParts, part => part.name == pelvisName);
            }
            return _pelvis;
        }
    }

    public string heroName
    {
        get
        {
            // Strips the "(Clone)" suffix Unity adds to instantiated objects; for example,
            // "Knight(Clone)" becomes "Knight". The animation resource paths are built from this
            // name.
            return gameObject.name.Replace("(Clone)", string.Empty);
        }
        set
        {
            gameObject.name = value;
        }
    }

    void Awake()
    {
        _heroParts = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            _heroParts[i] = transform.GetChild(i);
        }

        chestBone = transform.findChildRecursive("spine_1");

        if (!Application.isPlaying)
        {
            return;
        }

        // Reading renderer.materials returns per-renderer material instances, so later SetFloat
        // calls affect only this hero. Only the first material is checked, and it is recorded only
        // when it has both flutter properties.
        var renders = getAllRenderers();
        for (int i = 0; i < renders.Length; i++)
        {
            var materials = renders[i].materials;
            if (materials.Length > 0)
            {
                var material = materials[0];
                if (material.HasProperty(ShaderCachedProperties._BranchFlutterScale) && material.HasProperty(ShaderCachedProperties._EdgeFlutterScale))
                {
                    Common.Utils.AddOrReplace(_brancheScales, renders[i].gameObject.name, material.GetFloat(ShaderCachedProperties._BranchFlutterScale));
                    Common.Utils.AddOrReplace(_edgeScale, renders[i].gameObject.name, material.GetFloat(ShaderCachedProperties._EdgeFlutterScale));
                }
            }
            renders[i].materials = materials;
        }
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // Flutter is on only when z is strictly between 180 and 345. For example, z = 200 restores
        // the stored scales, while z = 90 or z = 350 sets both values to 0.
        chestBoneRotation = chestBone.eulerAngles;
        var renders = getAllRenderers();
        for (int i = 0; i < renders.Length; i++)
        {
            var materials = renders[i].materials;
            if (materials.Length > 0)
            {
                var material = materials[0];

                if (_brancheScales.ContainsKey(renders[i].gameObject.name))
                {
                    material.SetFloat(ShaderCachedProperties._BranchFlutterScale, chestBoneRotation.z > 180f && chestBoneRotation.z < 345f ? _brancheScales[renders[i].gameObject.name] : 0);
                }

                if (_edgeScale.ContainsKey(renders[i].gameObject.name))
                {
                    material.SetFloat(ShaderCachedProperties._EdgeFlutterScale, chestBoneRotation.z > 180f && chestBoneRotation.z < 345f ? _edgeScale[renders[i].gameObject.name] : 0);
                }
            }
            renders[i].materials = materials;
        }
    }

    /// <summary>
    /// Stores the level and reapplies grade visibility to both the root and the weapons.
    /// </summary>
    public void setEnhance(int enhanceLevel)
    {
        _enhanceLevel = enhanceLevel;
        updateEnhance();
    }

    /// <summary>
    /// Level L enables grades 1 through L+1; for example, level 1 gives [1, 2]. Override grades are
    /// then added without duplicates, and the setting whose enhance equals L+1 adds its onGrades
    /// and removes its offGrades. Remove deletes only one occurrence, so a grade listed twice stays
    /// visible.
    /// </summary>
    private void updateEnhance(bool modifyRoot = true)
    {
        var enabledGrades = new List<int>();
        for (int i = 0; i <= _enhanceLevel; i++)
        {
            enabledGrades.Add(i + 1);
        }    
        
        // NOTE:
        // In case hero init with specific parameters we need to show ability that alvaible.

        if (_unenhancedGradesOverride != null)
        {
            for (var i = 0; i < _unenhancedGradesOverride.Length; i++)
            {
                var grade = _unenhancedGradesOverride[i];
                if (grade == 0)
                {
                    continue;
                }

                if (!enabledGrades.Contains(grade))
                {
                    enabledGrades.Add(grade);
                }
            }
        }

        if (enchaceShowSettings != null)
        {
            for (int i = 0; i < enchaceShowSettings.Count; i++)
            {
                var setting = enchaceShowSettings[i];
                if (setting.enhance != _enhanceLevel + 1)
                {
                    continue;
                }

                for (int j = 0; j < setting.onGrades.Count; j++)
                {
                    enabledGrades.Add(setting.onGrades[j]);
                }

                for (int j = 0; j < setting.offGrades.Count; j++)
                {
                    enabledGrades.Remove(setting.offGrades[j]);
                }
            }
        }

        var grades = enabledGrades.ToArray();
        // setWeapons passes false here, so that only the newly attached weapon children are
        // updated.
        if (modifyRoot)
        {
            setTargetEnhance(transform, grades);
        }
        setWeaponEnhance(grades);
    }

    private void setWeaponEnhance(int[] grades)
    {
        for (int i = 0; i < weaponsBones.Length; i++)
        {
            if (weaponsBones[i] == null)
            {
                continue;
            }
            if (weaponsBones[i].childCount == 0)
            {
                continue;
            }
            setTargetEnhance(weaponsBones[i].GetChild(0), grades);
        }
    }

    /// <summary>
    /// Sets each GradeN child active when grade N is in the list. Missing children are skipped; on
    /// the root, a missing Grade2 to Grade4 is logged, but a missing Grade1 is not.
    /// </summary>
    private void setTargetEnhance(Transform target, int[] grades)
    {
        if (target == null)
        {
            return;
        }

        for (int i = 0; i < gradesName.Length; i++)
        {
            var name = gradesName[i];
            var gradeElement = target.FindChild(name);
            
            if (gradeElement == null)
            {
                if (target == transform && i > 0)
                {
                    _log.instance.LogErrorFormat(LogTag, "{0}: cannot find {1} element", heroName, name);
                }
                continue;
            }

            var isGradeVisible = Common.Utils.has(grades, grade => grade == i + 1);
            
            gradeElement.gameObject.SetActive(isGradeVisible);
        }
    }

    private void setColorMask(Color color)
    {
        var smrs = transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        
        for (int i = 0; i < smrs.Length; i++)
        {
            smrs[i].material.SetColor(ShaderCachedProperties._ColorMask, color);
        }
    }

    /// <summary>
    /// Collects renderers under each cached part, keeping only those that have a shared material
    /// with a shader. The default GetComponentsInChildren call skips inactive objects. Update calls
    /// this every play-mode frame.
    /// </summary>
    private Renderer[] getAllRenderers()
    {
        var renderers = new List<Renderer>();
        for (int i = 0; i < _heroParts.Length; i++)
        {
            var renderersInPart = _heroParts[i].GetComponentsInChildren<Renderer>();
            if(renderersInPart != null && renderersInPart.Length > 0)
            {
                renderersInPart = Array.FindAll(renderersInPart, currentRenderer => 
                {
                    if (currentRenderer != null && currentRenderer.sharedMaterial != null && currentRenderer.sharedMaterial.shader != null)
                    {
                        return true;
                    }
                    return false;
                });
                renderers.AddRange(renderersInPart);
            }
        }
        return renderers.ToArray();
    }

    /// <summary>
    /// Toggles both hand bones together.
    /// </summary>
    public void changeWeaponVisible(bool isVisible)
    {
        for (int i = 0; i < weaponsBones.Length; i++)
        {
            weaponsBones[i].gameObject.SetActive(isVisible);
        }
    }

    public void changeWeaponVisible(bool rightWeaponVisible, bool leftWeaponVisible)
    {
        weaponsBones[RightWeaponId].gameObject.SetActive(rightWeaponVisible);
        weaponsBones[LeftWeaponId].gameObject.SetActive(leftWeaponVisible);
    }
    
    /// <summary>
    /// Splits a combined weapon string into right and left names with WeaponsFactoryHelper, then
    /// creates the weapons and attaches them.
    /// </summary>
    public void setWeapons(string weapons)
    {
        string right, left;
        WeaponsFactoryHelper.getWeaponsName(weapons, out right, out left);
        var loadedWeapons = _weaponsFactory.instance.createWeapons(right, left);
        setWeapons(loadedWeapons);
    }

    public void setWeapons(string weaponRight, string weaponLeft)
    {
        var weapons = _weaponsFactory.instance.createWeapons(weaponRight, weaponLeft);
        setWeapons(weapons);
    }

    /// <summary>
    /// Does nothing while a clip is playing. With no type, it plays the default idle. BoosterScreen
    /// queues the pose clip and then the breathe clip, and applies that type's weapons and grade
    /// overrides. Idle plays the default idle and swaps weapons. The animationName argument is used
    /// only for Talk; the default idle always reads the field.
    /// </summary>
    public void playAnimation(string animationName = null, HeroType? type = null, float? animationCurrentTime = null)
    {
        if (animation.isPlaying)
        {
            return;
        }

        if (string.IsNullOrEmpty(animationName))
        {
            animationName = this.animationName;
        }

        if (!type.HasValue)
        {
            playDefaultAnimation(animationCurrentTime);
            return;
        }

        AnimationParameters item = null;
        if (animationParameters != null)
        {
            item = animationParameters.Find(item1 => item1.type == type.Value);    
        }
        
        
        if (type == HeroType.BoosterScreen)
        {
            playAnimationSequence(string.Format(PoseAnimationPathFormat, heroName), string.Format(BreatheAnimationPathFormat, heroName));
            if (item != null)
            {
                setWeapons(item.rightHandWeaponName, item.leftHandWeaponName);
                _unenhancedGradesOverride = item.grades;
                setEnhance(_enhanceLevel);
            }
        }
        else if (type == HeroType.Talk)
        {
            playSetAnimation(string.Format(IdleAnimationPathFormat, animationName), animationCurrentTime);

        }
        else if (type == HeroType.Idle)
        {
            playDefaultAnimation(animationCurrentTime);  
            if (item != null)
            {
                setWeapons(item.rightHandWeaponName, item.leftHandWeaponName);
            }
        }
        else 
        {
            playDefaultAnimation(animationCurrentTime);
        }
    }

    public void playAnimationClip(AnimationClip clip)
    {
        if (animation.isPlaying)
        {
            return;
        }

        // Assigns the clip and registers it under its own name before playing; this is the same
        // sequence that playSetAnimation follows.
        animation.clip = clip;
        animation.AddClip(clip, clip.name);

        animation.playAutomatically = true;
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        animation.Play();
    }

    /// <summary>
    /// Moves every cached part back under the root at the local origin. It does not deactivate
    /// anything.
    /// </summary>
    public void hideHero()
    {
        for (int i = 0; i < _heroParts.Length; i++)
        {
            _heroParts[i].SetParent(transform);
            _heroParts[i].localPosition = Vector3.zero;
        }
    }

    public void blink(Color blinkColor)
    {
    }

    /// <summary>
    /// The factory's Transforms act as containers: their children are moved onto the bones, and
    /// then the emptied containers are destroyed. Enhance is then reapplied to the weapons only, so
    /// the new grade children pick up the current visibility.
    /// </summary>
    private void setWeapons(Transform[] weapons)
    {
        if (weapons.Length > 0)
        {
            setWeapon(weapons[RightWeaponId], weaponsBones[RightWeaponId]);
            if (weapons[RightWeaponId] != null)
            {
                DestroyImmediate(weapons[RightWeaponId].gameObject);
            }
        }
        if (weapons.Length > 1)
        {
            setWeapon(weapons[LeftWeaponId], weaponsBones[LeftWeaponId]);
            if (weapons[LeftWeaponId] != null)
            {
                DestroyImmediate(weapons[LeftWeaponId].gameObject);
            }
        }

        updateEnhance(false);
    }

    /// <summary>
    /// Clears the bone's existing children, then moves the weapon's children onto it with zero
    /// local position and rotation and unit scale. Looping from the last child keeps the indices
    /// valid while children are removed.
    /// </summary>
    private void setWeapon(Transform weapon, Transform weaponBone)
    {
        if (weaponBone == null)
        {
            return;
        }

        for (int i = weaponBone.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(weaponBone.GetChild(i).gameObject);
        }

        if (weapon != null && weaponBone != null)
        {
            for (int i = weapon.childCount - 1; i >= 0; i--)
            {
                var child = weapon.GetChild(i);
                child.SetParent(weaponBone);
                child.localPosition = Vector3.zero;
                child.localRotation = Quaternion.identity;
                child.localScale = Vector3.one;
            }
        }
    }

    private void playDefaultAnimation(float? animationCurrentTime)
    {
        // Exactly two ';'-separated names are blended from the same start time; for example, "a;b"
        // loads Animations/Idle/a and Animations/Idle/b. Any other count is treated as one whole
        // name.
        var animationNames = animationName.Split(';');
        if (animationNames.Length == 2)
        {
            playMultipleAnimations(animationCurrentTime.HasValue ? animationCurrentTime.Value : 0, string.Format(IdleAnimationPathFormat, animationNames[0]), string.Format(IdleAnimationPathFormat, animationNames[1]));
        }
        else
        {
            playSetAnimation(string.Format(IdleAnimationPathFormat, animationName), animationCurrentTime);
        }
    }

    /// <summary>
    /// Loads a clip only when none is assigned, so an earlier clip is reused even when a different
    /// path is requested. A missing resource leaves the hero without any animation.
    /// </summary>
    private void playSetAnimation(string animationPath, float? animationCurrentTime)
    {
        if (animation.isPlaying)
        {
            return;
        }

        if (animation.clip == null)
        {
            var clip = _resourceManager.instance.getResource<AnimationClip>(animationPath);
            if (clip == null)
            {
                return;
            }

            animation.clip = clip;
            animation.AddClip(clip, clip.name);
        }

        animation.playAutomatically = true;
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        animation.Play();

        // The -1 marker picks a random time between 0 and the clip length, null becomes 0, and any
        // other value is used as given.
        float time = animationCurrentTime == RandomStartTime && animationCurrentTime != null ? UnityEngine.Random.Range(0, animation.clip.length) : animationCurrentTime ?? 0;
        animation[animation.clip.name].time = time;
    }

    /// <summary>
    /// Registers each clip under its full path and queues it with a 1.4 second cross-fade, so the
    /// clips play in order: the pose first, then the breathe clip.
    /// </summary>
    private void playAnimationSequence(params string[] sequence)
    {
        for (int i = 0; i < sequence.Length; i++)
        {
            var animationName = sequence[i];
            var clip = _resourceManager.instance.getResource<AnimationClip>(animationName);
            animation.AddClip(clip, animationName);
            animation.CrossFadeQueued(animationName, 1.4f);
        }
    }

    /// <summary>
    /// The first clip is played and becomes animation.clip, so playingClipTime reports its time;
    /// later clips are blended on top of it. Clips are registered under the clip's own name, not
    /// under the path.
    /// </summary>
    private void playMultipleAnimations(float animationTime, params string[] animations)
    {
        for (int i = 0; i < animations.Length; i++)
        {
            var name = animations[i];
            
            var clip = _resourceManager.instance.getResource<AnimationClip>(name);
            name = clip.name;
            animation.AddClip(clip, name);
            animation[name].time = animationTime;

            if (i == 0)
            {
                animation.Play(name);
                animation.clip = animation[name].clip;
            }
            else
            {
                animation.Blend(name);
            }
        }
    }
}
