/*
 * Copies the public healthColor into the _HPColor property of the attached Image's material every
 * frame, starting from the material's own color each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeHealthColor : MonoBehaviour
{
  public Color healthColor;

  private Material _healthMaterial;

  private void OnEnable()
  {
    _healthMaterial = this.GetComponent<Image>().material;
    healthColor = _healthMaterial.GetColor(ShaderCachedProperties._HPColor);
  }

  private void OnDisable()
  {
    _healthMaterial.SetColor(ShaderCachedProperties._HPColor, healthColor);
  }

  void Update()
  {
    _healthMaterial.SetColor(ShaderCachedProperties._HPColor, healthColor);
  }
}
