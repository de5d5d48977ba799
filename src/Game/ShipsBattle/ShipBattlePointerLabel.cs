/*
 * Pointer for the player's own ship: colors the pointer background with the action color and shows
 * its extra label only while the base check reports not visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.MapObjects.Labels;
using GameGUI;

namespace Game.ShipsBattle
{
  public class ShipBattlePointerLabel : LabelWithPointer
  {
    [SerializeField]
    private GameObject _label;

    protected override void Start()
    {
      base.Start();
      this._pointerBackground.material = this.labelMaterialInstance;
      this.colorizeShield(this._pointerBackground, GUIConstant.ColorAction);
    }

    protected override bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
    {
      bool flag = base.visibleElements(targetViewportPos, fieldOfView);
      this._label.SetActive(!flag);
      return flag;
    }
  }
}
