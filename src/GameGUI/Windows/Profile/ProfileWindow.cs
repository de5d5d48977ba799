/*
 * Holds avatar entry data and ChartPart, one slice of a pie chart whose colours, fill and
 * selection live in a shared material. Each part writes its own numbered shader properties and
 * labels its slice with inner and outer texts placed at the slice's midpoint angle. A part raises
 * onClick when its outer text is clicked. init must run before update, updateFill or
 * toggleSelected, since they use the material and indices it stores.
 */
using System;
using Common;
using Data.GameObjects;
using Facebook.Unity;
using UnityEngine.Events;
using StringInject;
using Core;
using Data;
using Facebook.Data;
using Game.Avatar;
using Game.Quest;
using Platform;
using Game;
using UnityEngine;
using UnityEngine.UI;
using GameGUI.ListView;
using GameGUI.Widgets;
using TMPro;


namespace GameGUI.Windows.Profile {
    public struct AvatarWrapper {
        public string id;
        public bool available;
        public AvatarTemplate template;

        public AvatarWrapper(string id, bool available, AvatarTemplate template) {
            this.id = id;
            this.available = available;
            this.template = template;
        }
    }
}

namespace GameGUI.Windows.Profile {
    
    public class ChartPart : MonoBehaviour {
        private const float OuterTextColliderHalfWidth = 150f;
        private const float SelectedScale = 0.1f;
        private const float Radius = 260f;

        [SerializeField]
        private float _innerTextDistance;

        [SerializeField]
        private Text _innerText;

        [SerializeField]
        private float _outerTextDistance;

        [SerializeField]
        private Text _outerText;

        [SerializeField]
        private GUILocalized _localized;

        public Chart data;

        private Material _chartMaterial;

        private int _partIndex;

        private int _partsCount;

        private int _sharedPartIndex;

        public float start {
            get;
            private set;
        }

        public bool rightSide {
            get;
            private set;
        }

        public event Action<ChartPart> onClick;

        public bool selected {
            get {
                // False until toggleSelected has stored a part count. After that, it checks
                // whether this part's component of the _Scale vector holds SelectedScale.
                return _partsCount != 0 && _chartMaterial.GetVector("_Scale")[3 - (_partsCount - _partIndex - 1)] == SelectedScale;
            }
        }

        private void Start() {
            // A Button is added to the outer text if missing, so the label itself is the click
            // target.
            _outerText.gameObject.getOrAddComponent<Button>().onClick.AddListener(delegate() {
                onClick(this);
            });
        }

        public void init(Material chartMaterial, int partIndex, Color color, float startNormalized, string inner, string outer) {
            this._chartMaterial = chartMaterial;
            this._partIndex = partIndex;
            // Shader properties are numbered from 1, so part index 0 writes _Color1 and
            // _Progress1.
            _sharedPartIndex = partIndex + 1;
            this._chartMaterial.SetColor("_Color" + _sharedPartIndex, color);
            this.start = startNormalized;
            // With no outer text, both labels are hidden, leaving only the coloured slice.
            if(string.IsNullOrEmpty(outer)) {
                this._innerText.gameObject.SetActive(false);
                this._outerText.gameObject.SetActive(false);
            } else {
                this._innerText.text = inner;
                _localized.translate(outer, _outerText);
            }
        }

        public void update(float valueNormalized) {
            // start and value are fractions of a full turn, and the label sits at the slice's
            // middle. Sine for x and cosine for y put zero at the top and run clockwise; for
            // example, start 0.25 with value 0.5 gives half a turn, pointing straight down.
            float angle = Mathf.Deg2Rad * (start + valueNormalized / 2) * 360f;
            Vector2 actualPosition = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
            Vector2 innerText = actualPosition * Radius * _innerTextDistance;
            Vector2 outerText = actualPosition * Radius * _outerTextDistance;
            this._innerText.transform.parent.localPosition = new Vector3(innerText.x, innerText.y, 0);
            this._outerText.transform.parent.localPosition = new Vector3(outerText.x, outerText.y, 0);
            this._innerText.transform.fixDiagramOverlap();
            this._outerText.transform.fixDiagramOverlap();
            // The side is decided after overlap fixing, from the outer text's world position
            // relative to the chart's centre. Right-side labels pivot on their left edge and shift
            // their collider right by half its width; left-side labels do the reverse.
            Vector2 outerTextPosition = ((Vector2)_outerText.transform.position - (Vector2)transform.parent.position);
            rightSide = outerTextPosition.x > 0;
            Vector2 pivot = _outerText.rectTransform.pivot;
            _outerText.rectTransform.pivot = new Vector2(rightSide ? 0 : 1, pivot.y);
            _outerText.transform.parent.GetComponent<Collider2D>().offset = new Vector2(rightSide ? OuterTextColliderHalfWidth : -OuterTextColliderHalfWidth, 0);
        }

        public void updateFill(float magic) {
            this._chartMaterial.SetFloat("_Progress" + _sharedPartIndex, magic);
        }

        public void toggleSelected(int partsCount, bool selected) {
            _partsCount = partsCount;
            float scale = selected ? SelectedScale : 0;
            Vector4 scales = new Vector4();
            // Parts fill the last components of the vector at index partIndex + 4 - partsCount, so
            // with two parts, index 0 uses z and index 1 uses w. A fresh zero vector is written
            // each time, so selecting one part clears the scale of every other.
            scales[3 - (partsCount - _partIndex - 1)] = scale;
            _chartMaterial.SetVector("_Scale", scales);
        }

        public void toggleInnerText(bool showed) {
            _innerText.gameObject.SetActive(showed);
        }

        public void toggleOuterText(bool showed) {
            _outerText.gameObject.SetActive(showed);
        }
    }
}
