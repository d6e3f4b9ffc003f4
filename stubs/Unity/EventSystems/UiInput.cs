// Stand-in of Unity's EventSystem and input module for this game's console player: routes its click/hover/drag/type/key commands.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static class UiInput
    {
        private static GameObject s_Hovered;

        /// <summary>The selected object (last Select()ed or clicked Selectable): `key submit` goes to it.</summary>
        internal static GameObject Selected { get; set; }

        /// <summary>The input field that has focus (ActivateInputField / typed into).</summary>
        internal static TMP_InputField Focused { get; set; }

        /// <summary>Pointer down, up and click (left or right), each to the first object up from go that handles it.</summary>
        public static void Click(GameObject go, bool right)
        {
            go = Hit(go);
            if (!CanvasGroup.Allows(go, true)) return;
            var data = Pointer(go, right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left);
            ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Select(go);
            ExecuteHierarchy<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            ExecuteHierarchy<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        /// <summary>Pointer enter: exit to the objects of the old hover chain not in the new one, enter to the new ones (as Unity).</summary>
        public static void Enter(GameObject go)
        {
            go = Hit(go);
            if (!CanvasGroup.Allows(go, true)) return;
            List<GameObject> next = Chain(go);
            List<GameObject> old = s_Hovered != null ? Chain(s_Hovered) : new List<GameObject>();
            var data = Pointer(go, PointerEventData.InputButton.Left);
            foreach (GameObject g in old.Where(g => !next.Contains(g))) Execute<IPointerExitHandler>(g, h => h.OnPointerExit(data));
            foreach (GameObject g in next.Where(g => !old.Contains(g))) Execute<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
            s_Hovered = go;
        }

        /// <summary>Pointer exit to go and every parent.</summary>
        public static void Exit(GameObject go)
        {
            var data = Pointer(go, PointerEventData.InputButton.Left);
            foreach (GameObject g in Chain(go)) Execute<IPointerExitHandler>(g, h => h.OnPointerExit(data));
            s_Hovered = null;
        }

        /// <summary>Down on go, begin-drag on its drag handler, enter target, up, drop on target, end-drag.</summary>
        public static void Drag(GameObject go, GameObject target)
        {
            go = Hit(go);
            target = Hit(target);
            if (!CanvasGroup.Allows(go, true)) return;
            var data = Pointer(go, PointerEventData.InputButton.Left);
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data)) ?? go;
            GameObject dragged = FirstHandler<IDragHandler>(go);
            Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            Enter(target);
            data.pointerEnter = target;
            Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (CanvasGroup.Allows(target, true)) ExecuteHierarchy<IDropHandler>(target, h => h.OnDrop(data));
            Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
        }

        /// <summary>Sets the input field's text on go (or under it) as typing does, and gives it focus.</summary>
        public static void Type(GameObject go, string text)
        {
            TMP_InputField field = go.GetComponentInChildren<TMP_InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable())
            {
                UnityEngine.Debug.LogWarning("type: no active, interactable input field at " + go.name);
                return;
            }
            Selected = field.gameObject;
            Focused = field;
            field.text = text;
        }

        /// <summary>`submit` submits the focused input field or the selected object; then the input action of that name is pressed.</summary>
        public static void Key(string name)
        {
            if (string.Equals(name, "submit", StringComparison.OrdinalIgnoreCase))
            {
                if (Focused != null && Focused.IsActive())
                {
                    Focused.onSubmit.Invoke(Focused.text);
                }
                else if (Selected != null && Selected.activeInHierarchy)
                {
                    var data = new BaseEventData();
                    Execute<ISubmitHandler>(Selected, h => h.OnSubmit(data));
                }
            }
            if (InputActions.TryGet(name, out var action)) action.Press();
        }

        /// <summary>What `show` prints after `PATH: `, or null when go neither shows anything nor takes clicks.</summary>
        public static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (TMP_Text t in go.GetComponents<TMP_Text>())
            {
                if (t.enabled && t.text.Length > 0) parts.Add(t.text);
            }
            TMP_InputField field = go.GetComponent<TMP_InputField>();
            if (field != null && field.enabled) parts.Add("[input] " + field.text);
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
            {
                CanvasRenderer r = go.GetComponent<CanvasRenderer>();
                float alpha = image.color.a * (r != null ? r.GetAlpha() : 1f);
                parts.Add("[image " + image.sprite.name + (alpha < 1f ? " a=" + alpha.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "") + "]");
            }
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled)
            {
                parts.Add(button.IsInteractable() ? "[button]" : "[button] [off]");
            }
            else if (Handlers<IPointerClickHandler>(go).Count + Handlers<IPointerDownHandler>(go).Count + Handlers<IDragHandler>(go).Count > 0)
            {
                parts.Add("[button]");
            }
            foreach (AudioSource source in go.GetComponents<AudioSource>())
            {
                string status = source.Status();
                if (status != null) parts.Add(status);
            }
            return parts.Count > 0 ? string.Join(" ", parts) : null;
        }

        /// <summary>
        /// What the pointer hits on go: the topmost active, full-screen raycast target drawn over it (a canvas over what is
        /// on no canvas, then hierarchy order, so never one of go's parents), with a line naming it; else go.
        /// </summary>
        private static GameObject Hit(GameObject go)
        {
            List<GameObject> drawn = World.SceneObjects().Where(g => g.activeInHierarchy)
                .OrderBy(g => g.GetComponentInParent<Canvas>() != null).ToList();
            GameObject cover = drawn.Skip(drawn.IndexOf(go) + 1).LastOrDefault(Covers);
            if (cover == null) return go;
            Player.Output.WriteLine("[input] " + Player.ShortPath(go) + " is covered by " + Player.ShortPath(cover));
            return cover;
        }

        /// <summary>An enabled raycast-target graphic on a canvas, stretched over it (anchors 0-1 and no offsets up to the canvas).</summary>
        private static bool Covers(GameObject go)
        {
            Graphic graphic = go.GetComponent<Graphic>();
            if (graphic == null || !graphic.enabled || !graphic.raycastTarget || !CanvasGroup.Allows(go, true)) return false;
            for (Transform t = go.transform; t == null || t.GetComponent<Canvas>() == null; t = t.parent)
            {
                if (!(t is RectTransform r) || !r.anchorMin.Equals(Vector2.zero) || !r.anchorMax.Equals(Vector2.one)
                    || !r.offsetMin.Equals(Vector2.zero) || !r.offsetMax.Equals(Vector2.zero)) return false;
            }
            return true;
        }

        private static PointerEventData Pointer(GameObject go, PointerEventData.InputButton button) =>
            new PointerEventData { button = button, pointerEnter = go };

        private static void Select(GameObject go)
        {
            GameObject selectable = FirstHandler<Selectable>(go);
            if (Focused != null && (selectable == null || selectable != Focused.gameObject)) Focused = null;
            if (selectable == null) return;
            Selected = selectable;
            TMP_InputField field = selectable.GetComponent<TMP_InputField>();
            if (field != null && field.IsInteractable()) Focused = field;
        }

        private static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go.transform; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain;
        }

        private static List<T> Handlers<T>(GameObject go) =>
            go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();

        private static void Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (T h in Handlers<T>(go)) call(h);
        }

        private static GameObject FirstHandler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            }
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
        {
            GameObject handler = FirstHandler<T>(go);
            Execute(handler, call);
            return handler;
        }
    }
}
