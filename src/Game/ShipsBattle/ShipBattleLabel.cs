/*
 * Floating label over a ship-battle scene object that shows either one player's profile or a
 * two-player match with a scrolling progress bar and a round timer. A presenter fills it through
 * initSimpleLbl or initMatchLbl, then toggles it through simpleLblActive and chageMatchLblActive,
 * which fade the sub-objects through the injected GUI animation service. Showing a match runs in
 * two stages: the icon scales in, then iTween's completion callback brings in the progress icon
 * and the profiles. Camera zoom, through changeZoom, turns profile descriptions on or off, and
 * failed profile clicks shake an avatar only while its description is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.MapObjects.Labels;
using GameGUI;
using GameGUI.Animations;

namespace Game.ShipsBattle
{
  public class ShipBattleLabel : Label
  {
    public const float FadeDuration = 0.5f;
    public const float ScaleDuration = 1f;
    public const float ShipYOffset = 100f;
    [SerializeField]
    private Button _matchButton;
    [SerializeField]
    private GameObject _simpleLabel;
    [SerializeField]
    private ProfileView _simpleProfile;
    [SerializeField]
    private GameObject _simpleDescription;
    [SerializeField]
    private Image _simpleBorder;
    [SerializeField]
    private Image _simpleBorderStar;
    [SerializeField]
    private GameObject _matchLabel;
    [SerializeField]
    private ProfileView _matchProfileFriend;
    [SerializeField]
    private ProfileView _matchProfileEnemy;
    [SerializeField]
    private GameObject _matchProfileFriendDescription;
    [SerializeField]
    private GameObject _matchProfileEnemyDescription;
    [SerializeField]
    private Image _matchFriendBorder;
    [SerializeField]
    private Image _matchFriendBorderStar;
    [SerializeField]
    private GameObject _profileMatchs;
    [SerializeField]
    private GameObject _matchIcon;
    [SerializeField]
    private GameObject _progressIcon;
    [SerializeField]
    private GameObject _progressBar;
    [SerializeField]
    private RawImage _progressBarImage;
    /// <summary>
    /// Field-of-view threshold: at or below it the descriptions are shown, above it they are
    /// hidden.
    /// </summary>
    [SerializeField]
    private float _fovToDescriptionState;
    [SerializeField]
    private TimerRound _timerRound;

    /// <summary>
    /// Starts as none, so the first changeZoom call applies one of the two states whichever side of
    /// the threshold the fov is on.
    /// </summary>
    private ShipBattleLabel.descriptionStates _descriptionState = ShipBattleLabel.descriptionStates.none;
    private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<GameGUI.Animations.IGUIAnimation>();
    private float _timeStep;
    private bool _matchLblActivate;
    private bool _simpleLblActivate;

    protected override Vector2 visibleOffset
    {
      get
      {
        return new Vector2(1.5f, 1.5f);
      }
    }

    public bool simpleLblActive
    {
      set
      {
        // Unchanged values are skipped so a repeated set doesn't restart the fade; the field
        // starts false, so the first true fades the label in over 0.5 s.
        if (this._simpleLblActivate == value)
          return;
        this._guiAnimation.instance.fadeObject(new FaderSettings()
        {
          target = this._simpleLabel,
          time = 0.5f,
          isFadeIn = value
        });
        this._simpleLblActivate = value;
      }
    }

    public void initSimpleLbl(string userId, bool isEnemy)
    {
      this._simpleProfile.update(userId);
      // Removing before adding keeps a single shake handler when the label is initialised more
      // than once.
      this._simpleProfile.onProfileClickFailed -= new Action(this.shakeSimpleAvatar);
      this._simpleProfile.onProfileClickFailed += new Action(this.shakeSimpleAvatar);
      this.simpleLblActive = true;
      // Enemy borders get the warning color; otherwise the player's own id gets the action color
      // and anyone else the info color, and the star and custom border reuse it.
      if (!isEnemy)
        this._simpleBorder.color = userId == this._simpleProfile._selfUserId.ToString() ? GUIConstant.ColorAction : GUIConstant.ColorInfo;
      else
        this._simpleBorder.color = GUIConstant.ColorWarningAdditional;
      this._simpleBorderStar.color = this._simpleBorder.color;
      this._simpleProfile.updateСustomBorder(this._simpleBorder.color);
    }

    public void initMatchLbl(string userId1, string userId2, string attackerId, Action onClick)
    {
      this._matchProfileFriend.update(userId1);
      this._matchProfileEnemy.update(userId2);
      this._matchProfileFriend.onProfileClickFailed -= new Action(this.shakeFriendAvatar);
      this._matchProfileFriend.onProfileClickFailed += new Action(this.shakeFriendAvatar);
      this._matchProfileEnemy.onProfileClickFailed -= new Action(this.shakeEnemyAvatar);
      this._matchProfileEnemy.onProfileClickFailed += new Action(this.shakeEnemyAvatar);
      this._matchFriendBorder.color = this._matchProfileFriend.isUserProfile ? GUIConstant.ColorAction : GUIConstant.ColorInfo;
      this._matchFriendBorderStar.color = this._matchFriendBorder.color;
      this._matchProfileEnemy.updateСustomBorder(GUIConstant.ColorWarning);
      // The bar stays at 0 degrees when userId1 attacks and turns 180 degrees otherwise, so its
      // scroll direction follows the attacker.
      this._progressBar.transform.localEulerAngles = new Vector3(0.0f, 0.0f, userId1 == attackerId ? 0.0f : 180f);
      // Old listeners are cleared first, so a null onClick leaves the button with no listener.
      this._matchButton.onClick.RemoveAllListeners();
      if (onClick == null)
        return;
      this._matchButton.onClick.AddListener((UnityAction) (() => onClick()));
    }

    public void showMatchLbl()
    {
      this._matchLblActivate = true;
      // The match label appears instantly while the profile block is hidden instantly; the
      // profiles return in showOtherMatchInfo.
      this._guiAnimation.instance.fadeObject(new FaderSettings()
      {
        target = this._matchLabel,
        time = 0.0f,
        isFadeIn = true
      });
      this._guiAnimation.instance.fadeObject(new FaderSettings()
      {
        target = this._profileMatchs,
        time = 0.0f,
        isFadeIn = false
      });
      this._matchIcon.transform.localScale = Vector3.zero;
      // The icon grows from zero over 1 s with an overshooting ease; iTween then calls
      // showOtherMatchInfo by name on this object, so renaming that method breaks the sequence.
      iTween.ScaleTo(this._matchIcon, iTween.Hash((object) "scale", (object) new Vector3(1f, 1f, 1f), (object) "time", (object) 1f, (object) "easeType", (object) iTween.EaseType.easeOutBack, (object) "oncomplete", (object) "showOtherMatchInfo", (object) "oncompletetarget", (object) this.gameObject, (object) "ignoreTimeScale", (object) true));
    }

    public void chageMatchLblActive(bool isActive, float? time = null)
    {
      // Showing is skipped while already active; hiding always fades, over the given time or 0.5
      // s, and a time of 0 hides at once.
      if (isActive && !this._matchLblActivate)
        this.showMatchLbl();
      else if (!isActive)
      {
        this._guiAnimation.instance.fadeObject(new FaderSettings()
        {
          target = this._matchLabel,
          time = time.HasValue ? time.Value : 0.5f,
          isFadeIn = false
        });
        this._matchLblActivate = false;
      }
    }

    public void setTimer(int timeLeft, int timeDuration)
    {
      this._timerRound.showRemaining(timeLeft, timeDuration, (Action<TimeSpan>) null);
    }

    private void showOtherMatchInfo()
    {
      // Second stage: the progress icon shrinks from 1.5 to normal scale over 1 s while the
      // profiles fade in over 0.5 s.
      this._progressIcon.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
      iTween.ScaleTo(this._progressIcon, iTween.Hash((object) "scale", (object) Vector3.one, (object) "time", (object) 1f, (object) "easeType", (object) iTween.EaseType.easeOutBack, (object) "ignoretimescale", (object) true));
      this._guiAnimation.instance.fadeObject(new FaderSettings()
      {
        target = this._profileMatchs,
        time = 0.5f,
        isFadeIn = true
      });
    }

    protected override void changeZoom(float fov)
    {
      // With a threshold of 30, fov 25 enters min and shows all three descriptions, and fov 40
      // enters max and hides them; the state check limits SetActive to actual changes.
      if ((double) fov <= (double) this._fovToDescriptionState && this._descriptionState != ShipBattleLabel.descriptionStates.min)
      {
        this._descriptionState = ShipBattleLabel.descriptionStates.min;
        this._simpleDescription.SetActive(true);
        this._matchProfileFriendDescription.SetActive(true);
        this._matchProfileEnemyDescription.SetActive(true);
      }
      else
      {
        if ((double) fov <= (double) this._fovToDescriptionState || this._descriptionState == ShipBattleLabel.descriptionStates.max)
          return;
        this._descriptionState = ShipBattleLabel.descriptionStates.max;
        this._simpleDescription.SetActive(false);
        this._matchProfileFriendDescription.SetActive(false);
        this._matchProfileEnemyDescription.SetActive(false);
      }
    }

    private void Update()
    {
      // Scrolls the bar texture left by one UV unit per second; at 0.02 s per frame x drops by
      // 0.02, and the rect stays three units wide.
      float num = this._progressBarImage.uvRect.x + -1f * Time.deltaTime;
      this._progressBarImage.uvRect = new Rect(num, 0.0f, 3f, 1f);
    }

    private void shakeSimpleAvatar()
    {
      if (this._simpleDescription.activeSelf)
        return;
      GameGUI.GUIUtils.shakeLock(this._simpleProfile.gameObject);
    }

    private void shakeFriendAvatar()
    {
      if (this._matchProfileFriendDescription.activeSelf)
        return;
      GameGUI.GUIUtils.shakeLock(this._matchProfileFriend.gameObject);
    }

    private void shakeEnemyAvatar()
    {
      if (this._matchProfileEnemyDescription.activeSelf)
        return;
      GameGUI.GUIUtils.shakeLock(this._matchProfileEnemy.gameObject);
    }

    /// <summary>
    /// max is the zoomed-out state with descriptions hidden, min the zoomed-in state with them
    /// shown.
    /// </summary>
    private enum descriptionStates
    {
      max,
      min,
      none,
    }
  }
}
