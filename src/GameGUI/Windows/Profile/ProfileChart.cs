/*
 * A pie-style chart drawn through a per-instance material. show turns a list of Chart values into
 * ChartPart slices placed by cumulative start fractions. A pointer press is converted into an
 * angle, measured clockwise from straight up, to find the slice under it. Selecting a slice,
 * either by press or by the slice's own click, opens a details panel beside it on the left or
 * right and hides every slice's outer label; clearDetails undoes this and resets the material's
 * _Scale. animateAppear tweens _Outline, and closing the parent dialog tweens _Scale down. Values
 * are fractions of one full turn.
 */
using System;
using System.Collections.Generic;
using Common;
using GameGUI.Animations;
using Platform;
using StringInject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI.Windows.Profile
{
    public class ProfileChart : MonoBehaviour, IPointerDownHandler
    {
        #region Inner types

        private const string LogTag = "ProfileChart";

        #endregion

        #region Class Variables
        
        [SerializeField] private ChartPart    _part;
        [SerializeField] private GameObject   _details;
        [SerializeField] private Button       _emptySpace;
        [SerializeField] private Transform    _infoPositionLeft;
        [SerializeField] private Transform    _infoPositionRight;
        [SerializeField] private RectTransform _raycast;
        [SerializeField] private MeshRenderer _chart;

        /// <summary>
        /// The details panel currently shown, if any; clearDetails destroys it.
        /// </summary>
        private GameObject _detailsCurrent;

        private GUILocalized     _localization;
        private readonly LazyInjection<ILog>     _log      = new LazyInjection<ILog>();
        private readonly List<ChartPart>         _parts    = new List<ChartPart>();
        private LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();
        private LazyInjection<IGUIAnimation>     _guiAnimation = new LazyInjection<IGUIAnimation>();
        #endregion

        #region Properties

        public GUILocalized localization
        {
            // Looked up on this GameObject on first access, then cached.
            get { return _localization ?? (_localization = GetComponent<GUILocalized>()); }
        }

        #endregion
        
        #region IPointerDownHandler

        public void OnPointerDown(PointerEventData eventData)
        {
            var direction = new Vector2();
            // Maps the press into _raycast's local space; the chart centre is taken as that
            // rectangle's local origin.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_raycast, eventData.pressPosition, eventData.pressEventCamera, out direction);
            var angle = Vector2.Angle(Vector2.up, direction - Vector2.zero);
            // Vector2.Angle returns 0–180 on either side of up, so the left half is mirrored to
            // give a clockwise 0–360. For example, a press up-left at 45° gives Angle 45, and x <
            // 0 turns it into 315.
            if (direction.x < 0)
                angle = 360 - angle;
            // Normalised to match the parts' fractional spans: 315° gives 0.875.
            var angleRate = angle / 360;

            // Picks the first part whose span from start to start + value contains the fraction. A
            // press past the last slice, when values sum to less than 1, selects nothing.
            var selected = Utils.find(_parts, part => Utils.InRange(angleRate, part.start, part.start + part.data.value));
            if (selected == null)
                return;
            
            toggleDetails(selected);
        }

        #endregion

        #region Class Methods

        private void Awake()
        {
            // Instantiating gives this chart its own material copy, so the SetVector and SetFloat
            // calls here don't affect other renderers that use the asset.
            _chart.material = Instantiate(_chart.material);
            
            _part.gameObject.SetActive(false);

            _details.SetActive(false);

            // Styles the details template once, so every clone made by createDetails inherits it.
            // Its Detail row is hidden because it serves only as a pattern.
            _details.transform.Find("Title").GetComponent<Text>().color = GUIConstant.ColorAttention;
            _details.transform.Find("Detail").gameObject.SetActive(false);

            _emptySpace.onClick.AddListener(clearDetails);
            
            // Needs a GUIDialog among the parents. On closing, _Scale is tweened from 0 to -0.5
            // over 0.075 s.
            GetComponentInParent<GUIDialog>().onClosing += dialog =>
            {
                _guiAnimation.instance.changeNumber(new NumberAdditionSettings
                {
                    target = _chart.gameObject,
                    time   = 0.075f,
                    from   = 0,
                    to     = -0.5f,
                    easeType = iTween.EaseType.easeOutExpo,
                    onChange = value =>
                    {
                        _chart.material.SetVector("_Scale", new Vector4(value, value, value, value)); 
                    }
                });
            };
        }

        public void show(List<Chart> charts)
        {
            // Closes any open details before the old parts are reset, disabled and destroyed.
            clearDetails();
            for (int index = 0; index < _parts.Count; index++)
                _parts[index].updateFill(0);
            
            _parts.executeForAll(part =>
            {
                SceneUtils.disableDestroy(ref part);
            });
            _parts.Clear();
            
            _log.instance.LogFormat(LogTag, "drawing values: {0}", charts.toString(chart => string.Format("{0}({1})", chart.name, chart.value)));
            float start = 0;
            // RemoveAll changes the caller's list itself, dropping zero-value entries.
            charts.RemoveAll(chart => chart.value == 0);
            var count = charts.Count;
            for (int index = 0; index < count; index++)
            {
                var chart = charts[index];
                var part  = _part.dupe();
                part.onClick += toggleDetails;
                // Colours come from the opposite end of the list: with 3 charts, part 0 gets chart
                // 2's colour and part 2 gets chart 0's.
                var backgroundColor = charts[count - 1 - index].color;
                part.data = chart;
                part.init(_chart.material,
                          index, backgroundColor, start, chart.value.floatToPercentString(), chart.name);
                part.update(chart.value);
                // filled sums values from the end of the list back to this index's mirror, capped
                // at 1. With values 0.5, 0.3, 0.2, parts 0, 1 and 2 get 0.2, 0.5 and 1.0.
                float filled = 0;
                for (int index2 = 0; index2 <= index; index2++)
                    filled += charts[count - 1 - index2].value;
                part.updateFill(Mathf.Min(1, filled));
                if (chart.dummy)
                    part.toggleInnerText(false);
                part.gameObject.SetActive(true);
                // Each part starts where the previous one ended: 0, 0.5 and 0.8 for the values
                // above.
                start += chart.value;
                _parts.Add(part);
            }

            // Moving the raycast rectangle to the last sibling puts it above the newly cloned
            // parts, so it receives the presses.
            _raycast.transform.SetAsLastSibling();
        }

        public void animateAppear()
        {
            if (_parts.Count == 0)
                return;
            
            // Saves the current Time.timeScale and schedules its restoration with a delay of 100,
            // then forces 1 so the outline tween runs at normal speed in the meantime.
            _scheduler.instance.schedule(100, (savedTimeScale) => Time.timeScale = (float) savedTimeScale, Time.timeScale);
            Time.timeScale = 1f;
            _guiAnimation.instance.stopAnimationRecursive(_chart.gameObject);
            _chart.material.SetFloat(ShaderCachedProperties._Outline, 1);
            // _Outline tweens from 1 down to 0.005 when there are several parts, and to exactly 0
            // for a single part.
            _guiAnimation.instance.changeNumber(new NumberAdditionSettings()
            {
                target = _chart.gameObject,
                time    = GUIConstant.animationDuration(100),
                from   = 1f, 
                to     = _parts.Count > 1 ? 0.005f : 0,
                easeType = iTween.EaseType.easeOutExpo,
                onChange = value => { _chart.material.SetFloat(ShaderCachedProperties._Outline, value); }
            });
        }
        
        private void clearDetails()
        {
            SceneUtils.disableDestroy(ref _detailsCurrent);
            _parts.executeForAll(part =>
            {
                // Dummy parts never show outer text.
                part.toggleOuterText(!part.data.dummy);
            });
            _chart.material.SetVector("_Scale", new Vector4());
        }

        private void toggleDetails(ChartPart part)
        {
            // Read before clearDetails. If the part was already selected, clearing and returning
            // acts as toggling it off.
            var selected = part.selected;
            clearDetails();
            if (selected || part.data.dummy)
                return;

            _detailsCurrent = createDetails(part.data.name, part.data.details);

            // Parts flagged rightSide anchor the panel at the right position; all others use the
            // left.
            _detailsCurrent.transform.SetParent(part.rightSide ? _infoPositionRight : _infoPositionLeft);
            _detailsCurrent.transform.localPosition = Vector3.zero;
            _detailsCurrent.SetActive(true);
            part.toggleSelected(_parts.Count, true);
            _parts.executeForAll(item =>
            {
                item.toggleOuterText(false);
            });
        }

        private GameObject createDetails(string title, Chart.ChartDetail[] details)
        {
            var detailsArea = _details.dupe();
            var localization = detailsArea.GetComponent<GUILocalized>();
            var titleObject = detailsArea.transform.Find("Title").GetComponent<Text>();
            localization.translate(title, titleObject);

            // The hidden Detail row acts as the pattern for each line.
            var detailsPattern = detailsArea.transform.Find("Detail").GetComponent<Text>();
            for (var index = 0; index < details.Length; index++)
            {
                var newDetail              = detailsPattern.dupe();
                var detail = details[index];
                // Each line is translated and formatted into the pattern, then its text is copied
                // into the new clone. The hidden pattern ends up holding the last line's text.
                localization.translate(detail.text, detailsPattern).format(detail.value);
                newDetail.text             = detailsPattern.text;
                newDetail.gameObject.SetActive(true);
            }
            return detailsArea;
        }


        #endregion
    }

    /// <summary>
    /// One slice. value is a fraction of the full circle, and ProfileChart.show applies color to
    /// the mirrored slice. dummy, the only mutable field and false after construction, marks a
    /// slice without labels or details.
    /// </summary>
    public struct Chart
    {
        public readonly Color  color;
        public readonly float  value;
        public readonly string name;
        public bool            dummy;
        public readonly ChartDetail[] details;

        public Chart(Color color, float value, string name, params ChartDetail[] details)
        {
            this.color = color;
            this.value = value;
            this.name  = name;
            this.details = details;
            this.dummy   = false;
        }

        /// <summary>
        /// A localisation key plus the value formatted into it.
        /// </summary>
        public struct ChartDetail
        {
            public readonly string text;
            public readonly object value;

            public ChartDetail(string text, object value)
            {
                this.text = text;
                this.value = value;
            }
        }
    }
}
