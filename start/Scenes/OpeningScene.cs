/*
 * Builds the opening screen in code: a canvas with a background, a framed loading bar with its
 * fill, a percent text and a hat image, plus a separate loader object outside the canvas. The
 * loader is given the scene name to open next, the fill rect, the percent text and every visible
 * graphic for its fade-out. The hat's effect component is handed that same loader and its own
 * UIEffect, which ties the hat to the bar's loader. Each call creates a new canvas and loader.
 */
using Boot;
using Coffee.UIEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using StandIn;
using Start.Data;

namespace Start.Scenes
{
    /// <summary>
    /// The opening scene (build index 0): the loading bar with its percent text, and the hat that turns with it.
    /// </summary>
    public static class OpeningScene
    {
        public static void Build()
        {
            GameObject canvas = new GameObject("OpeningCanvas", typeof(RectTransform), typeof(Canvas));

            // Siblings draw in creation order, so the background goes first and the hat, created
            // last, draws over the bar and text.
            GameObject background = Child("Background", canvas, typeof(Image));
            background.GetComponent<Image>().sprite = Art.Sprite("opening_background");

            GameObject bar = Child("LoadingBar", canvas, typeof(Image));
            bar.GetComponent<Image>().sprite = Art.Sprite("loading_bar_frame");
            // Fill is a child of the bar, so it is laid out inside the frame.
            GameObject fill = Child("Fill", bar, typeof(Image));
            fill.GetComponent<Image>().sprite = Art.Sprite("loading_bar_fill");

            GameObject percent = Child("Percent", canvas, typeof(TextMeshProUGUI));

            GameObject hat = Child("Hat", canvas, typeof(Image), typeof(UIEffect), typeof(OpeningHatLoadingEffect));
            hat.GetComponent<Image>().sprite = Art.Sprite("opening_hat");

            GameObject loaderObject = new GameObject("OpeningSceneLoader", typeof(OpeningSceneLoader));
            OpeningSceneLoader loader = loaderObject.GetComponent<OpeningSceneLoader>();
            Content.Set(loader, "_sceneName", "DungeonScene");
            // The cast cannot fail because Child always puts a RectTransform first.
            Content.Set(loader, "_fill", (RectTransform)fill.transform);
            Content.Set(loader, "_percentText", percent.GetComponent<TMP_Text>());
            Content.Set(loader, "_fadeOutGraphics", new Graphic[]
            {
                background.GetComponent<Image>(), bar.GetComponent<Image>(), fill.GetComponent<Image>(),
                percent.GetComponent<TMP_Text>(), hat.GetComponent<Image>(),
            });

            OpeningHatLoadingEffect hatEffect = hat.GetComponent<OpeningHatLoadingEffect>();
            Content.Set(hatEffect, "_loader", loader);
            Content.Set(hatEffect, "_effect", hat.GetComponent<UIEffect>());
        }

        private static GameObject Child(string name, GameObject parent, params System.Type[] components)
        {
            // Puts RectTransform at index 0 ahead of the requested types, e.g. (Image, UIEffect,
            // OpeningHatLoadingEffect) becomes four types with RectTransform first; with no types,
            // only RectTransform is added.
            System.Type[] types = new System.Type[components.Length + 1];
            types[0] = typeof(RectTransform);
            components.CopyTo(types, 1);
            GameObject child = new GameObject(name, types);
            // With worldPositionStays false, the child keeps its local values instead of being
            // shifted to hold its world position.
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
