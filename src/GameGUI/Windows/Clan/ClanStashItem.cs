/*
 * Stash-share slider for one rank. setStashData stores the range, member count and stash total,
 * and Start applies them, so setStashData must run first. Moving the slider updates the percent
 * label, a red-to-green background and the clan-point reward for each member. For players without
 * stash rights, a lock shows and the slider snaps back.
 */
using Core;
using Data.GameObjects.Clan;
using GameGUI.Panels.Transition;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
  public class ClanStashItem : MonoBehaviour
  {
    [SerializeField]
    private RewardPanel reward;

    [SerializeField]
    private Slider slider;

    [SerializeField]
    private float color_factor = 2f;

    [SerializeField]
    private Button point;

    [SerializeField]
    private Image sliderBackColor;

    [SerializeField]
    private TextMeshProUGUI percent;

    [SerializeField]
    private GameObject lockIcon;

    private bool _onlyread = false;
    private float _currentValue;
    private float _diff;
    private float _minValue;
    private int _countMember;
    private int _stash;

    public float stashValue {
      get { return _currentValue;}
    }

    public void Start()
    {
        // The listener is added while read-only is still false, so setting the initial value takes
        // the normal path; setSliderValues is then called directly in case the value did not
        // change.
        slider.onValueChanged.AddListener(valueChangeCheck);
        slider.value = _currentValue;
        setSliderValues(_currentValue);
        chekPrivacy();
        point.onClick.RemoveAllListeners();
        point.onClick.AddListener(lockedSlider);
    }

    public void valueChangeCheck(float value)
    {
           if(_onlyread)
           {
                this.slider.value = _currentValue;
           } else { 
                setSliderValues(value);
              
           }
    }

    public void setStashData(float minValue, float maxValue, float currentValue, int count, int stash)
    {
      slider.minValue = minValue;
      slider.maxValue = maxValue;
      _diff = maxValue - minValue;
      _minValue = minValue;
      _stash = stash;

      // A rank with no members hides its row, and calculateReward skips the reward so nothing is
      // divided by zero.
      if (count == 0)
      {
        gameObject.SetActive(false);
      }

      _countMember = count;
      _currentValue = currentValue;
    }



    private void lockedSlider()
    {
        if(_onlyread)
        {
            Tooltip.show("clan_stash_manage", lockIcon.transform);
        }
    }

    private void setSliderValues(float value)
    {
      _currentValue = value;
      percent.text = Math.Round(_currentValue * 100) + "%";
      // percentStep is the position within the range: min 0.1, max 0.5 and value 0.3 give 0.5, and
      // with color_factor 2 the colour is (1, 1, 0).
      float percentStep = (value - _minValue) / _diff;
      Color color = new Color(color_factor * (1 - percentStep), color_factor * percentStep, 0);
      sliderBackColor.color = color;
      calculateReward();
    }

    private void calculateReward()
    {
        int count = _countMember;
        if (count != 0)
        {
          // The product is truncated before the integer division: value 0.25, stash 1000 and count
          // 3 give 250 / 3 = 83 points per member.
          int currentStash = (int)(_currentValue * _stash) / count;

          reward.setRewards(new Game.Auxiliary.RecompenseHelper {
                            clan_points = currentStash
                            }, item =>
                            {
                                item.additionalTextColor = GUIConstant.ColorAction;
                            });
        }
    }

    private void chekPrivacy()
    {
        _onlyread = !ClanGOHelper.PlayerRights.canChangeStash;
        lockIcon.SetActive(_onlyread);
    }
  }
}
