/*
 * Builds the first scene's objects in code: the initializer, a canvas with the logo movie and the
 * loading label, and the loader of the main menu. Components are added and wired first; all three
 * roots are activated at the end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// Scene 0, boot: LoadingInitializer (Steam), the Logo movie, LoadingScene (loads build index
    /// 1, the main menu) and the LoadingLabel.
    /// </summary>
    public static class BootScene
    {
        public static void Build()
        {
            GameObject init = Kit.Root("LoadingInitializer");
            init.AddComponent<LoadingInitializer>();

            GameObject canvas = Kit.Root("Canvas");
            canvas.AddComponent<Canvas>();

            GameObject logoGo = Kit.Child(canvas, "Logo");
            Logo logo = logoGo.AddComponent<Logo>();
            RawImage image = Kit.Child<RawImage>(logoGo, "image");
            // The Logo's image shows a movie texture and is wired into the Logo's image field.
            image.texture = new MovieTexture();
            Kit.Wire(logo, "image", image);

            GameObject labelGo = Kit.Child(canvas, "LoadingLabel");
            labelGo.AddComponent<Text>();
            LoadingLabel label = labelGo.AddComponent<LoadingLabel>();
            label.step = 0.3f;

            GameObject loading = Kit.Root("LoadingScene");
            loading.AddComponent<LoadingScene>();

            // Activated only after every component is added and wired.
            init.SetActive(true);
            canvas.SetActive(true);
            loading.SetActive(true);
        }
    }
}
