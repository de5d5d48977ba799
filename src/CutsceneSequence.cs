/*
 * Describes cutscene sequences as plain data. A CutsceneSequence holds its type, category,
 * priority and flags, the heroes it involves, hero filters, arena, position and a list of shots,
 * and NamedCutsceneSequence pairs one with a sequence name and a file name. Each shot lists its
 * heroes and maps string keys to further lists of shots. CutsceneSequenceHero compares heroes by
 * role and type, and SequenceShotHero derives a default role from its name. The copy constructors
 * duplicate hero and filter lists but leave some inner objects shared, and SequenceShot rolls its
 * chance once when it is copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;

public class NamedCutsceneSequence
{
	public string sequenceName;
	public string fileName;
	public CutsceneSequence sequence;
}

/// <summary>
/// Fields start as an empty hero list, an empty filter list, an empty shot list, arena All and a
/// zero position, so a parameterless instance has no null collections.
/// </summary>
public class CutsceneSequence
{
	public string name;
	public SequenceType sequenceType;
	public CutsceneSequenceCategory category;
	public float priority;
	public bool isSkipable;
    public bool isShooting;
    public string specialName;

	public List<CutsceneSequenceHero> heroes = new List<CutsceneSequenceHero>();
    public List<SequenceFilterHero> heroFilters = new List<SequenceFilterHero>();

    public BattleArena arena = BattleArena.All;
    public Position3D position = Position3D.zero();
    public List<SequenceShotBase> shots = new List<SequenceShotBase>();

    public CutsceneSequence(){}

    /// <summary>
    /// Builds a renamed copy. Heroes and hero filters get new element objects and position is
    /// rebuilt through Position3D's copy constructor. shots is assigned by reference, so adding or
    /// removing shots on either sequence changes both.
    /// </summary>
    public CutsceneSequence(CutsceneSequence sequence, string name)
    {
        this.name = name;
        this.heroes = sequence.heroes.ConvertAll(x => new CutsceneSequenceHero(x));
        this.heroFilters = sequence.heroFilters.ConvertAll(x => new SequenceFilterHero(x));
        this.sequenceType = sequence.sequenceType;
        this.category = sequence.category;
        this.priority = sequence.priority;
        this.isSkipable = sequence.isSkipable;
        this.shots = sequence.shots;
        this.specialName = sequence.specialName;
        this.position = new Position3D(sequence.position);
        this.arena = sequence.arena;
        this.isShooting = sequence.isShooting;
    }
}

public class CutsceneSequenceHero
{
    public HeroRole heroRole;
    public HeroType heroType;

    public CutsceneSequenceHero(){}

    public CutsceneSequenceHero(CutsceneSequenceHero hero)
    {
        this.heroRole = hero.heroRole;
        this.heroType = hero.heroType;
    }

    /// <summary>
    /// Value equality: two heroes are equal when both role and type match. Null and objects of
    /// other types give false.
    /// </summary>
    public override bool Equals(System.Object obj)
    {
        if (obj == null)
        {
            return false;
        }

        CutsceneSequenceHero hero = obj as CutsceneSequenceHero;
        if ((System.Object)hero == null)
        {
            return false;
        }

        return (this.heroRole == hero.heroRole && this.heroType == hero.heroType);
    }

    public bool Equals(CutsceneSequenceHero hero)
    {
        if ((object)hero == null)
        {
            return false;
        }

        return (this.heroRole == hero.heroRole && this.heroType == hero.heroType);
    }

    /// <summary>
    /// The XOR gives equal heroes equal hashes, but different pairs can collide: role 1 with type 2
    /// and role 2 with type 1 both give 3.
    /// </summary>
    public override int GetHashCode()
    {
        return (int)heroRole ^ (int)heroType;
    }

    /// <summary>
    /// The same reference, including both null, is equal and exactly one null is not. Otherwise
    /// role and type decide, as in Equals.
    /// </summary>
    public static bool operator ==(CutsceneSequenceHero left, CutsceneSequenceHero right)
    {
        if (object.ReferenceEquals(left, right))
        {
            return true;
        }
        if (((object)left == null) || ((object)right == null))
        {
            return false;
        }

        return left.heroRole == right.heroRole && left.heroType == right.heroType;
    }

    public static bool operator !=(CutsceneSequenceHero left, CutsceneSequenceHero right)
    {
        return !(left == right);
    }
}

public class SequenceShotHero {
    public string internalHeroName;
    public string heroName;
    public HeroRole heroRole;

    public SequenceShotHero(){}

    public SequenceShotHero(SequenceShotHero hero) {
        this.internalHeroName = hero.internalHeroName;
        this.heroRole = hero.heroRole;
        this.heroName = hero.heroName;
    }

    /// <summary>
    /// Builds a shot hero from a name alone: the name becomes internalHeroName, heroName stays null
    /// and the role is guessed from the name.
    /// </summary>
    public SequenceShotHero(string heroName)
    {
        internalHeroName = heroName;
        heroRole = getUsualHeroRole(internalHeroName);
    }

    /// <summary>
    /// Returns the first HeroRole, in Enum.GetNames order, whose name appears case-insensitively
    /// inside heroName, and Attacker when none does. A null heroName throws NullReferenceException
    /// at ToLower.
    /// </summary>
    private HeroRole getUsualHeroRole(string heroName)
    {
        HeroRole role = HeroRole.Attacker;
        var allRoles = System.Enum.GetNames(typeof(HeroRole));
        var heroRole = Array.Find(allRoles, (string r) => {
            return heroName.ToLower().Contains(r.ToLower());
        });
        if (!string.IsNullOrEmpty(heroRole)) {
            role = (HeroRole)Enum.Parse(typeof(HeroRole), heroRole);
        }
        return role;
    }

    /// <summary>
    /// True only when internalHeroName equals a role name written fully in lower case: "attacker"
    /// matches, but "Attacker" and "attacker_2" do not.
    /// </summary>
    public bool isUsualRole()
    {
        var roleNames = System.Enum.GetNames(typeof(HeroRole));
        roleNames = Array.ConvertAll(roleNames, name => name.ToLower());
        return roleNames.Contains(internalHeroName);
    }
}

public class SequenceFilterHero : SequenceShotHero
{
    public enum FilterType
    {
        OnlyFor,
        Exclude
    }

    public FilterType filterType;

    public SequenceFilterHero(){}

    /// <summary>
    /// Name, internal name and role are copied through the base copy constructor, then filterType.
    /// </summary>
    public SequenceFilterHero(SequenceFilterHero hero) : base(hero)
    {
        this.filterType = hero.filterType;
    }
}

public class SequenceShotBase
{
    public List<SequenceShotHero> heroes = new List<SequenceShotHero>();
    public List<SequenceShotHero> cutsceneHeroes = new List<SequenceShotHero>();
    public string shotPath;
    /// <summary>
    /// Each string key leads to a list of further shots of the same base type, so shots can nest.
    /// </summary>
    public Dictionary<string, List<SequenceShotBase>> links = new Dictionary<string, List<SequenceShotBase>>();
    public Position3D position = new Position3D();
    public bool playShot;
    public bool reverse;
    public bool useCutsceneHeroes;
    public bool setDeadHeroes;

    public SequenceShotBase(){}

    /// <summary>
    /// heroes is copied element by element and links goes into a new dictionary. The lists inside
    /// links are the same objects as the source's, so editing one affects both shots.
    /// </summary>
    public SequenceShotBase(SequenceShotBase sequenceShot)
    {
        this.heroes = sequenceShot.heroes.ConvertAll(x => new SequenceShotHero(x));
        this.links = new Dictionary<string, List<SequenceShotBase>>(sequenceShot.links);
        this.shotPath = sequenceShot.shotPath;
        this.reverse = sequenceShot.reverse;
        this.position = sequenceShot.position;
        this.playShot = sequenceShot.playShot;
        this.useCutsceneHeroes = sequenceShot.useCutsceneHeroes;
        this.setDeadHeroes = sequenceShot.setDeadHeroes;
    }
}

public class SequenceShot : SequenceShotBase
{
    public bool isQTEScene = false;
    public bool isWinShot = false;
    public float chance = 1;
    /// <summary>
    /// Readonly, so it can only be set at construction. Shots made with the parameterless
    /// constructor keep true whatever chance holds.
    /// </summary>
    public readonly bool isChanceSuccess = true;

    public SequenceShot(){}

    /// <summary>
    /// The chance is rolled here, once per copy, with a RandomWithChance seeded from the current
    /// millisecond (0 to 999), so the result stays fixed for this instance.
    /// </summary>
    public SequenceShot(SequenceShot shot) : base(shot)
    {
        this.chance = shot.chance;
        this.isQTEScene = shot.isQTEScene;
        this.isWinShot = shot.isWinShot;

        var randomWithChance = new RandomWithChance(DateTime.Now.Millisecond);
        this.isChanceSuccess = randomWithChance.isChanceSuccess(chance);
    }
}
