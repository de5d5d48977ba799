/*
 * Static helpers and extension methods for Unity UI. They cover placing a RectTransform relative
 * to its root canvas or parent, copying and resetting objects and components, testing pointers and
 * touches against raycasters, converting colors, loading sprites and effects, and editing
 * TextMeshPro text. `waitSize` is the only asynchronous path: it hides a layout off-screen, then
 * hands a polling coroutine to the `IHomeThreadHelper` from `TheGame.ioc`, which runs the callback
 * once the size stops changing. The methods keep no state between calls, apart from the lookup
 * table used for Roman numerals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Data;
using Platform;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Common;

namespace GameGUI
{
    public static class GUIUtils
    {
        /// <summary>
        /// Quadrant of the root canvas that a transform falls in, as found by `getScreenPart`.
        /// </summary>
        public enum ScreenPart
        {
            LeftUp,
            RightUp,
            LeftDown,
            RightDown
        }

        /// <summary>
        /// Which side of the parent gets the offset in `fillParent`.
        /// </summary>
        public enum Slouch
        {
            Beginning,
            Center,
            Ending
        }

        public enum Fit
        {
            Height,
            Width
        }

        public const int TOOLTIP_SORT_ORDER = 100;

        /// <summary>
        /// Text between this tag and `EpicTagClose` is the part `updateEpicCopy` shows in its
        /// outlined overlay copy.
        /// </summary>
        public const string EpicTagStart = "<epic>";

        public const string EpicTagClose = "</epic>";

        /// <summary>
        /// Uses the sign of the offset from the canvas position. A positive x means right and a
        /// positive y means up, so an offset of exactly zero counts as left or down.
        /// </summary>
        public static GUIUtils.ScreenPart getScreenPart(RectTransform rectTransform, Canvas rootCanvas = null)
        {
            Vector2 vector = GUIUtils.getScreenPosition(rectTransform, rootCanvas);
            bool flag = vector.x > 0f;
            bool flag2 = vector.y > 0f;
            return (!flag) ? ((!flag2) ? GUIUtils.ScreenPart.LeftDown : GUIUtils.ScreenPart.LeftUp) : ((!flag2) ? GUIUtils.ScreenPart.RightDown : GUIUtils.ScreenPart.RightUp);
        }

        public static Vector2 getScreenPosition(RectTransform rectTransform, Canvas rootCanvas = null)
        {
            // When no canvas is passed, the root canvas above the transform is used.
            rootCanvas = (rootCanvas ?? SceneUtils.findRoot<Canvas>(rectTransform.gameObject));
            Vector3 position = rootCanvas.transform.position;
            Vector3 position2 = rectTransform.position;
            return position2 - position;
        }

        /// <summary>
        /// Also reports corner offsets from the root canvas's world corners. GetWorldCorners orders
        /// corners bottom-left, top-left, top-right, bottom-right, so `minOverlap` compares the
        /// bottom-left corners and `maxOverlap` compares the bottom-right corners.
        /// </summary>
        public static GUIUtils.ScreenPart getScreenPart(RectTransform rectTransform, out Vector2 minOverlap, out Vector2 maxOverlap)
        {
            Vector3[] array = new Vector3[4];
            rectTransform.GetWorldCorners(array);
            Vector3[] array2 = new Vector3[4];
            Canvas canvas = SceneUtils.findRoot<Canvas>(rectTransform.gameObject);
            canvas.GetComponent<RectTransform>().GetWorldCorners(array2);
            minOverlap = array[0] - array2[0];
            maxOverlap = array[3] - array2[3];
            return GUIUtils.getScreenPart(rectTransform, canvas);
        }

        public static bool isLeft(this GUIUtils.ScreenPart scrPart)
        {
            return scrPart == GUIUtils.ScreenPart.LeftDown || scrPart == GUIUtils.ScreenPart.LeftUp;
        }

        public static bool isRight(this GUIUtils.ScreenPart scrPart)
        {
            return scrPart == GUIUtils.ScreenPart.RightDown || scrPart == GUIUtils.ScreenPart.RightUp;
        }

        public static bool isUp(this GUIUtils.ScreenPart scrPart)
        {
            return scrPart == GUIUtils.ScreenPart.LeftUp || scrPart == GUIUtils.ScreenPart.RightUp;
        }

        public static bool isDown(this GUIUtils.ScreenPart scrPart)
        {
            return scrPart == GUIUtils.ScreenPart.LeftDown || scrPart == GUIUtils.ScreenPart.RightDown;
        }

        /// <summary>
        /// Expects six hex digits (RGB) or eight (RGBA) after any "0x" or "#" prefix is removed.
        /// Fewer than six makes Substring throw, and with exactly six the alpha stays 255.
        /// </summary>
        public static Color hexToColor(this string hex)
        {
            hex = hex.Replace("0x", string.Empty);
            hex = hex.Replace("#", string.Empty);
            byte a = 255;
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
            }
            return new Color32(r, g, b, a);
        }

        /// <summary>
        /// Writes RRGGBBAA with no prefix. Channels are truncated, not rounded, so 0.5 gives 127,
        /// which is "7F".
        /// </summary>
        public static string colorToHex(this Color color)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", new object[]
            {
                (int)(255f * color.r),
                (int)(255f * color.g),
                (int)(255f * color.b),
                (int)(255f * color.a)
            });
        }

        /// <summary>
        /// Moves both anchors to the parent's centre and zeroes the offset, so the pivot sits on
        /// the parent's centre.
        /// </summary>
        public static void positionCenter(this RectTransform target)
        {
            RectTransform targetRect = target;
            Vector2 vector = new Vector2(0.5f, 0.5f);
            target.anchorMax = vector;
            targetRect.anchorMin = vector;
            target.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Places the target just outside the parent corner picked by the signs of `part`: anchor
        /// and pivot go to opposite edges. For part (-1, 1) the pivot is (1, 0) and the anchors are
        /// (0, 1), so the target's bottom-right touches the parent's top-left from outside. A zero
        /// component counts as positive.
        /// </summary>
        public static void positionCorner(this RectTransform target, Vector2 part)
        {
            bool flag = part.x < 0f;
            bool flag2 = part.y < 0f;
            target.pivot = new Vector2((!flag) ? 0f : 1f, (!flag2) ? 0f : 1f);
            target.anchorMin = new Vector2((!flag) ? 1f : 0f, (!flag2) ? 1f : 0f);
            target.anchorMax = new Vector2((!flag) ? 1f : 0f, (!flag2) ? 1f : 0f);
            target.anchoredPosition = Vector2.zero;
        }

        public static void fillParent(this RectTransform target, bool byScale = false, Vector2 offset = default(Vector2), GUIUtils.Slouch at = GUIUtils.Slouch.Center)
        {
            // Scale mode scales uniformly so the target's width matches the parent's width, then
            // centres it. For a 200-wide target in a 400-wide parent the scale is 2.
            if (byScale)
            {
                float width = target.rect.width;
                float width2 = target.parent.GetComponent<RectTransform>().rect.width;
                float num = width2 / width;
                target.localScale = new Vector2(num, num);
                target.positionCenter();
            }
            else
            {
                target.localScale = Vector3.one;
                target.localPosition = Vector3.one;
                target.anchorMin = Vector2.zero;
                target.anchorMax = Vector2.one;
                // Stretch mode: offsets apply to one side or to both. With Center and offset (10,
                // 5), the target is inset by 10 on the left and right and by 5 on the top and
                // bottom.
                switch (at)
                {
                    case GUIUtils.Slouch.Beginning:
                        target.offsetMin = Vector2.zero;
                        target.offsetMax = offset;
                        break;
                    case GUIUtils.Slouch.Ending:
                        target.offsetMin = offset;
                        target.offsetMax = Vector2.zero;
                        break;
                    default:
                        target.offsetMin = offset;
                        target.offsetMax = -offset;
                        break;
                }
            }
        }

        /// <summary>
        /// SetParent keeps the world position by default, so the copy's local scale, position and
        /// rotation are copied afterwards to match the source inside the shared parent.
        /// </summary>
        public static T dupe<T>(this T target) where T : Component
        {
            T t = UnityEngine.Object.Instantiate<T>(target);
            t.transform.SetParent(target.transform.parent);
            t.transform.localScale = target.transform.localScale;
            t.transform.localPosition = target.transform.localPosition;
            t.transform.localRotation = target.transform.localRotation;
            return t;
        }

        public static GameObject dupe(this GameObject target)
        {
            return target.transform.dupe<Transform>().gameObject;
        }

        public static GameObject defaults(this GameObject target, Transform parent, string name = null)
        {
            return target.transform.defaults(parent, name).gameObject;
        }

        /// <summary>
        /// Reparents, then resets the local transform to identity, so the result does not depend on
        /// where the object was before. The name changes only when one is given.
        /// </summary>
        public static Component defaults(this Component target, Transform parent, string name = null)
        {
            Transform transform = target.transform;
            transform.SetParent(parent);
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            if (name != null)
            {
                target.name = name;
            }
            return target;
        }

        /// <summary>
        /// The root is shifted 10000 units and activated so its layout can be computed without
        /// showing it. `onComplete` goes to the thread helper together with the coroutine.
        /// </summary>
        public static void waitSize(RectTransform toWait, RectTransform toWaitRoot, Action onComplete)
        {
            if (toWaitRoot)
            {
                toWaitRoot.localPosition += new Vector3(10000f, 10000f);
                toWaitRoot.gameObject.SetActive(true);
            }
            IHomeThreadHelper threadHelper = TheGame.ioc.getClass<IHomeThreadHelper>();
            threadHelper.executeCoroutine(GUIUtils.waitUpdateSizeCoroutine(toWait, toWaitRoot), onComplete);
        }

        /// <summary>
        /// Polls once per frame and stops after two frames in a row report the same width and
        /// height. It then shifts the root back by the same 10000 units. It ends at once if
        /// `toWait` is destroyed.
        /// </summary>
        private static IEnumerator waitUpdateSizeCoroutine(RectTransform toWait, RectTransform toWaitRoot)
        {
            if (!toWait)
            {
                yield break;
            }
            float height = toWait.rect.height;
            float width = toWait.rect.width;
            bool working = true;
            while (working)
            {
                yield return null;
                if (!toWait)
                {
                    yield break;
                }
                if (height == toWait.rect.height)
                {
                    if (width == toWait.rect.width)
                    {
                        working = false;
                    }
                }
                height = toWait.rect.height;
                width = toWait.rect.width;
            }
            if (toWaitRoot)
            {
                RectTransform root = toWaitRoot;
                root.localPosition -= new Vector3(10000f, 10000f);
            }
            yield break;
        }

        public static bool isPointerOver(RectTransform target)
        {
            // Tests the mouse position using the camera of the root canvas.
            return RectTransformUtility.RectangleContainsScreenPoint(target, Input.mousePosition, SceneUtils.findRoot<Canvas>(target.gameObject).worldCamera);
        }

        /// <summary>
        /// Tests touches only, not the mouse, so with no active touches the result is false. Each
        /// touch is raycast separately, and the first hit accepted by the predicate ends the
        /// search.
        /// </summary>
        public static bool isPointerOver(BaseRaycaster raycaster, Func<GameObject, bool> predicate)
        {
            if (!raycaster)
            {
                return false;
            }
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            for (int i = 0; i < Input.touches.Length; i++)
            {
                pointerEventData.position = Input.touches[i].position;
                List<RaycastResult> list = new List<RaycastResult>();
                raycaster.Raycast(pointerEventData, list);
                foreach (RaycastResult current in list)
                {
                    if (predicate(current.gameObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool isPointerOver(List<BaseRaycaster> raycasters, Func<GameObject, bool> predicate)
        {
            using (List<BaseRaycaster>.Enumerator enumerator = raycasters.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BaseRaycaster current = enumerator.Current;
                    if (GUIUtils.isPointerOver(current, predicate))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool isPointerOver(List<BaseRaycaster> raycasters, GameObject target)
        {
            // The child list is taken once, when called. GetComponentsInChildren skips inactive
            // children by default, so a hit counts only on the target or one of its active
            // descendants.
            Transform[] targetChildren = target.GetComponentsInChildren<Transform>();
            Func<GameObject, bool> predicate = (GameObject go) => targetChildren.has((Transform childGO) => childGO.gameObject == go);
            return GUIUtils.isPointerOver(raycasters, predicate);
        }

        /// <summary>
        /// Gives the canvas its own order on the "UI" sorting layer. A GraphicRaycaster is added if
        /// missing, so the separately sorted canvas still gets pointer raycasts.
        /// </summary>
        public static void sort(this Canvas canvas, GUIConstant.Sorting sorting)
        {
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "UI";
            canvas.sortingOrder = (int)sorting;
            SceneUtils.getOrAddComponent<GraphicRaycaster>(canvas.gameObject);
        }

        /// <summary>
        /// `color` is hex with no leading "#", for example "FF0000".
        /// </summary>
        public static string colorize(this string text, string color)
        {
            return string.Format("<color=#{0}>{1}</color>", color, text);
        }

        /// <summary>
        /// GetComponentInChildren checks the root first, so the sprite and text go on the first
        /// Image and Text found, starting at the button itself.
        /// </summary>
        public static ButtonExtended createButton(Sprite backgroundSprite, string text)
        {
            ButtonExtended original = TheGame.ioc.getClass<IResourceManager>().getResource<ButtonExtended>("GUI/Button");
            ButtonExtended buttonExtended = UnityEngine.Object.Instantiate<ButtonExtended>(original);
            buttonExtended.GetComponentInChildren<Image>().sprite = backgroundSprite;
            buttonExtended.GetComponentInChildren<Text>().text = text;
            return buttonExtended;
        }

        public static Sprite getResourcedSprite(this IResourceManager resourceManager, string itemFolder, string itemId)
        {
            string path = GUIConstant.spritePathResources(new string[]
            {
                itemFolder,
                itemId
            });
            return resourceManager.getResource<Sprite>(path);
        }

        public static Sprite getBundledSprite(this IResourceManager resourceManager, string itemFolder, string itemId)
        {
            string path = GUIConstant.spritePathBundles(new string[]
            {
                itemFolder,
                itemId
            });
            return resourceManager.getResource<Sprite>(path);
        }

        public static AnimationClip getBundledAnimationClip(this IResourceManager resourceManager, string path)
        {
            return resourceManager.getResource<AnimationClip>(path);
        }

        /// <summary>
        /// The bundle path gets a ".prefab" suffix. It returns null when the resource is missing.
        /// The instance keeps the prefab's local position but gets unit scale under `target`.
        /// </summary>
        public static ParticleAnimator applyBundledEffect(this IResourceManager resourceManager, Transform target, string itemFolder, string itemId)
        {
            string path = GUIConstant.spritePathBundles(new string[]
            {
                itemFolder,
                string.Format("{0}.prefab", itemId)
            });
            ParticleAnimator original = resourceManager.getResource<ParticleAnimator>(path);
            if (original == null)
            {
                return null;
            }
            ParticleAnimator particleAnimator = UnityEngine.Object.Instantiate<ParticleAnimator>(original);
            particleAnimator.transform.SetParent(target);
            particleAnimator.transform.localScale = Vector3.one;
            particleAnimator.transform.localPosition = original.transform.localPosition;
            return particleAnimator;
        }

        public static void setAnchoredPosition(Image image, Position2D position)
        {
            if (image != null && position != null)
            {
                image.rectTransform.anchoredPosition = position.toVector();
            }
        }

        /// <summary>
        /// Sprite pivots are in pixels, so dividing by the texture size gives a normalized pivot. A
        /// pivot of (32, 16) in a 64x64 texture becomes (0.5, 0.25). It does nothing on a null or
        /// zero-sized input.
        /// </summary>
        public static void updatePivotFromSprite(this Image image)
        {
            if (image == null || image.sprite == null || image.sprite.texture == null || image.sprite.texture.width == 0 || image.sprite.texture.height == 0)
            {
                return;
            }
            image.rectTransform.pivot = new Vector2(image.sprite.pivot.x / image.sprite.texture.width, image.sprite.pivot.y / image.sprite.texture.height);
        }

        public static Color alphaTo(this Color color, float a)
        {
            return new Color(color.r, color.g, color.b, a);
        }

        /// <summary>
        /// Maps world corners into the canvas's local space, then builds the rect from the
        /// bottom-left and top-right corners through `toRect`.
        /// </summary>
        public static Rect GetCanvasRect(RectTransform rectTransform, Canvas canvas)
        {
            Vector3[] array = new Vector3[4];
            Vector3[] array2 = new Vector3[4];
            rectTransform.GetWorldCorners(array);
            Transform component = canvas.GetComponent<Transform>();
            for (int i = 0; i < 4; i++)
            {
                array2[i] = component.InverseTransformPoint(array[i]);
            }
            return array2.toRect();
        }

        /// <summary>
        /// `channel` must be 0 to 3, or the Vector4 indexer throws. Channel 2 gives (0, 0, 1, 0) in
        /// the material's "_Channel" property.
        /// </summary>
        public static void channelize(this Image image, int channel)
        {
            Vector4 value = new Vector4();
            value[channel] = 1f;
            image.material.SetVector("_Channel", value);
        }

        public static Image toggleSuccess(this GameObject target, bool show)
        {
            return GUIUtils.toggleImage(target, "GUI/Sprites/check_icon_success", "SelectedTick", GUIConstant.ColorAction, show);
        }

        public static Image toggleFail(this GameObject target, bool show)
        {
            return GUIUtils.toggleImage(target, "GUI/Sprites/check_icon_fail", "FailTick", GUIConstant.ColorWarning, show);
        }

        private static Image toggleImage(GameObject target, string spritePath, string imageName, Color imageColor, bool show)
        {
            Image image = SceneUtils.findChild<Image>(target, imageName, false);
            // Nothing to do when the tick already matches the request: shown with an image
            // present, or hidden with none found.
            if ((image == null) == !show)
            {
                return image;
            }
            if (!show)
            {
                SceneUtils.disableDestroy<Image>(ref image);
                return image;
            }
            image = new GameObject(imageName, new Type[]
            {
                typeof(Image)
            }).GetComponent<Image>();
            image.sprite = Resources.Load<Sprite>(spritePath);
            image.color = imageColor;
            image.transform.SetParent(target.transform);
            // Starts at zero scale and tweens to full size over 0.35 s with an overshoot ease.
            // Ignoring the time scale keeps it running while the game is paused.
            image.transform.localScale = Vector3.zero;
            image.transform.localPosition = Vector3.zero;
            image.gameObject.SetActive(true);
            iTween.ScaleTo(image.gameObject, iTween.Hash(new object[]
            {
                "scale",
                Vector3.one,
                "time",
                0.35f,
                "easeType",
                iTween.EaseType.easeOutBack,
                "ignoreTimeScale",
                true
            }));
            return image;
        }

        public static void shakeLock(GameObject gameObject)
        {
            // A half-second horizontal shake of 15 local units that also plays while the time
            // scale is zero.
            iTween.ShakePosition(gameObject, iTween.Hash(new object[]
            {
                "time",
                0.5f,
                "x",
                15f,
                "islocal",
                true,
                "ignoretimescale",
                true
            }));
        }

        /// <summary>
        /// Pushes the object to z = -10 and keeps x and y.
        /// </summary>
        public static void fixDiagramOverlap(this Transform target)
        {
            Vector3 localPosition = target.transform.localPosition;
            target.transform.localPosition = new Vector3(localPosition.x, localPosition.y, -10f);
        }

        /// <summary>
        /// `corners` is a caller-supplied buffer of at least four entries that can be reused
        /// between calls. It is overwritten first with the viewport corners, then with the target's
        /// corners. True if any target corner lies inside the viewport.
        /// </summary>
        public static bool containsAny(this ScrollRect scrollRect, RectTransform target, Vector3[] corners)
        {
            scrollRect.viewport.GetWorldCorners(corners);
            Rect rect = corners.toRect();
            target.GetWorldCorners(corners);
            return rect.containsAny(corners);
        }

        /// <summary>
        /// Same buffer use as `containsAny`, but every target corner must be inside.
        /// </summary>
        public static bool containsAll(this ScrollRect scrollRect, RectTransform target, Vector3[] corners)
        {
            scrollRect.viewport.GetWorldCorners(corners);
            Rect rect = corners.toRect();
            target.GetWorldCorners(corners);
            return rect.Contains(corners[0]) && rect.Contains(corners[1]) && rect.Contains(corners[2]) && rect.Contains(corners[3]);
        }

        public static bool containsAny(this Rect viewportRect, Vector3[] corners)
        {
            return viewportRect.Contains(corners[0]) || viewportRect.Contains(corners[1]) || viewportRect.Contains(corners[2]) || viewportRect.Contains(corners[3]);
        }

        /// <summary>
        /// Tests only whether some corner of `two` lies inside the world rect of `one`, comparing x
        /// and y only.
        /// </summary>
        public static bool overlaps(this RectTransform one, RectTransform two)
        {
            Vector3[] array = new Vector3[4];
            one.GetWorldCorners(array);
            Rect rect = array.toRect();
            two.GetWorldCorners(array);
            return rect.containsAny(array);
        }

        /// <summary>
        /// Needs corners in GetWorldCorners order: index 0 is bottom-left and index 2 is top-right.
        /// </summary>
        public static Rect toRect(this Vector3[] corners)
        {
            return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        }

        /// <summary>
        /// Copies the image's material the first time and caches the copy in the caller's field, so
        /// later edits leave the shared material alone. Later calls return the cached copy without
        /// assigning it to `target` again.
        /// </summary>
        public static Material materialSingleCopy(this Image target, ref Material instance)
        {
            if (instance == null)
            {
                instance = UnityEngine.Object.Instantiate<Material>(target.material);
                target.material = instance;
            }
            return instance;
        }

        public static string ToRoman(this int number)
        {
            // Reverses the decimal digits so that `array[k]` holds the digit for 10^k.
            string text = number.ToString();
            int num = text.Length;
            char[] array = new char[num];
            for (int i = num - 1; i >= 0; i--)
            {
                array[num - 1 - i] = text[i];
            }
            string text2 = string.Empty;
            int num2 = num;
            // Goes from the highest place down, looking up each digit in the row for its place.
            // For 47 the array is ['7', '4'], so it appends "XL" then "VII", giving "XLVII".
            while (num2-- > 0)
            {
                text2 += GUIUtils.romanNumerals[num2][int.Parse(array[num2].ToString())];
            }
            return text2;
        }

        /// <summary>
        /// Draws the tagged span a second time in an overlay child that uses the outline material,
        /// and strips the tags from the original. The overlay is found by the "(Clone)" name that
        /// Instantiate gives copies. With no tags, an existing overlay is deactivated.
        /// </summary>
        public static void updateEpicCopy(this TextMeshProUGUI textField, bool isThin = false)
        {
            if (textField == null)
            {
                return;
            }
            string text = textField.text;
            bool flag = text.IndexOf(GUIUtils.EpicTagStart) != -1 && text.IndexOf(GUIUtils.EpicTagClose) != -1;
            TextMeshProUGUI textMeshProUGUI = SceneUtils.findChild<TextMeshProUGUI>(textField.gameObject, textField.name + "(Clone)", false);
            if (textMeshProUGUI != null)
            {
                textMeshProUGUI.gameObject.SetActive(true);
            }
            if (!flag)
            {
                if (textMeshProUGUI != null)
                {
                    textMeshProUGUI.gameObject.SetActive(false);
                }
                return;
            }
            if (textMeshProUGUI == null)
            {
                // The copy also copies the field's children, so they are destroyed once it is
                // moved under the field.
                textMeshProUGUI = textField.dupe<TextMeshProUGUI>();
                textMeshProUGUI.transform.SetParent(textField.transform);
                textMeshProUGUI.GetComponent<RectTransform>().fillParent(false, default(Vector2), GUIUtils.Slouch.Center);
                textMeshProUGUI.fontMaterial = ((!isThin) ? GUIConstant.Materials.TMProOutlineEpic : GUIConstant.Materials.TMProOutlineEpicThin);
                foreach (Transform child in textMeshProUGUI.transform)
                {
                    SceneUtils.disableDestroy((Component)child);
                }
            }
            // The overlay text starts fully transparent and turns opaque only inside the tags.
            // "Get <epic>Sword</epic>!" becomes "<alpha=#00>Get <alpha=#FF>Sword<alpha=#00>!", so
            // only "Sword" shows, lined up over the original.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<alpha=#00>");
            stringBuilder.Append(text);
            stringBuilder.Replace(GUIUtils.EpicTagStart, "<alpha=#FF>");
            stringBuilder.Replace(GUIUtils.EpicTagClose, "<alpha=#00>");
            textMeshProUGUI.text = stringBuilder.ToString();
            // Passing null to Replace removes the tags, so the original field now shows "Get
            // Sword!". A second call on this text finds no tags and hides the overlay.
            text = text.Replace(GUIUtils.EpicTagStart, null).Replace(GUIUtils.EpicTagClose, null);
            textField.text = text;
        }

        /// <summary>
        /// Removes the tags without touching any overlay made by `updateEpicCopy`.
        /// </summary>
        public static void clearEpicTag(this TextMeshProUGUI textComponent)
        {
            string text = textComponent.text;
            text = text.Replace(GUIUtils.EpicTagStart, null);
            text = text.Replace(GUIUtils.EpicTagClose, null);
            textComponent.text = text;
        }

        public static void updateTitleColor(this Image titleImg, Color color)
        {
            // The difficulty color at index 1 is swapped for the header color at index 1. Other
            // colors pass through unchanged.
            if (color == GUIConstant.DifficultyColors[1])
            {
                color = GUIConstant.HeadersColors[1];
            }
            titleImg.color = color;
        }

        /// <summary>
        /// Width is the base plus the text's preferred width, and 0 means a base of 175. A
        /// preferred width of 120 with the default gives 295. The height is kept.
        /// </summary>
        public static void updateTitleSize(this RectTransform titleRect, TextMeshProUGUI text, int startWidth = 0)
        {
            if (startWidth == 0)
            {
                startWidth = 175;
            }
            float x = text.GetPreferredValues().x;
            titleRect.sizeDelta = new Vector2((float)startWidth + x, titleRect.sizeDelta.y);
        }

        /// <summary>
        /// Splits the size change across both offsets by pivot, so the pivot stays in place. Width
        /// 100 to 140 with pivot x 0.25 moves offsetMin.x by -10 and offsetMax.x by +30.
        /// </summary>
        public static void setSize(this RectTransform trans, Vector2 newSize)
        {
            Vector2 size = trans.rect.size;
            Vector2 a = newSize - size;
            trans.offsetMin -= new Vector2(a.x * trans.pivot.x, a.y * trans.pivot.y);
            trans.offsetMax += new Vector2(a.x * (1f - trans.pivot.x), a.y * (1f - trans.pivot.y));
        }

        public static void setWidth(this RectTransform trans, float newSize)
        {
            trans.setSize(new Vector2(newSize, trans.rect.size.y));
        }

        public static void setHeight(this RectTransform trans, float newSize)
        {
            trans.setSize(new Vector2(trans.rect.size.x, newSize));
        }

        /// <summary>
        /// Rows are the ones and tens places, indexed by digit 0 to 9 for `ToRoman`.
        /// </summary>
        private static readonly string[][] romanNumerals = new string[][]
        {
            new string[]
            {
                string.Empty,
                "I",
                "II",
                "III",
                "IV",
                "V",
                "VI",
                "VII",
                "VIII",
                "IX"
            },
            new string[]
            {
                string.Empty,
                "X",
                "XX",
                "XXX",
                "XL",
                "L",
                "LX",
                "LXX",
                "LXXX",
                "XC"
            }
        };
    }
}
