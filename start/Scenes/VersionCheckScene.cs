/*
 * Assembles the version check when the scene is built. Build takes the shared VersionCheckConfig
 * and can repoint its three update addresses from a player option. It then puts a
 * ClientSelfUpdater and a VersionCheckManager on one new object and gives both that same config.
 * BuildDialog creates the alert under FrontScene.Canvas, fills each controller slot by field name
 * and hands the controller that same updater. Build stores the returned controller as the
 * manager's dialog, so manager and dialog share one updater and one config.
 */
using Start.Data;
using TMPro;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using VersionCheck;

namespace Start.Scenes
{
    /// <summary>
    /// The version check's part of DungeonScene: the VersionCheckManager and the ClientSelfUpdater on one object, and
    /// the update alert on the canvas, above the menu. `--update-url URL` points the config's three addresses at URL.
    /// </summary>
    public static class VersionCheckScene
    {
        /// <summary>The game's own version (Application.version); Program gives it to the player.</summary>
        public const string Version = "0.7.71";

        public static void Build()
        {
            VersionCheckConfig config = VersionCheckContent.Config;
            // An absent or empty option leaves the config's addresses as the content set them.
            string updateUrl = StandIn.Player.GetOption("update-url");
            if (!string.IsNullOrEmpty(updateUrl))
            {
                // Every trailing slash is removed, so 'mirror/' and 'mirror//' both give
                // 'mirror/latest.ver' without a doubled separator.
                updateUrl = updateUrl.TrimEnd('/');
                StandIn.Content.Set(config, "_latestVersionUrl", updateUrl + "/latest.ver");
                StandIn.Content.Set(config, "_downloadLinkUrl", updateUrl + "/latest.link");
                StandIn.Content.Set(config, "_installerManifestUrl", updateUrl + "/latest.installer");
            }

            GameObject host = new GameObject("VersionCheck", typeof(ClientSelfUpdater), typeof(VersionCheckManager));
            ClientSelfUpdater updater = host.GetComponent<ClientSelfUpdater>();
            // Both components get the one config object, including any addresses rewritten above.
            StandIn.Content.Set(updater, "_config", config);
            StandIn.Content.Set(host.GetComponent<VersionCheckManager>(), "_config", config);
            StandIn.Content.Set(host.GetComponent<VersionCheckManager>(), "_dialog", BuildDialog(updater));
        }

        private static UpdateAvailableDialogController BuildDialog(ClientSelfUpdater updater)
        {
            GameObject dialogObject = FrontScene.Stretch(FrontContent.Node(FrontScene.Canvas, "UpdateDialog", typeof(UpdateAvailableDialogController)));
            UpdateAvailableDialogController dialog = dialogObject.GetComponent<UpdateAvailableDialogController>();
            // The visible panel is a separate stretched child with an Image; the controller
            // receives it as _dialogRoot, apart from the object the controller itself sits on.
            Transform root = FrontScene.Stretch(FrontContent.Node(dialogObject.transform, "UpdateDialogRoot", typeof(Image))).transform;
            StandIn.Content.Set(dialog, "_dialogRoot", root.gameObject);
            // All texts start empty; nothing in this builder writes their words.
            StandIn.Content.Set(dialog, "_titleText", FrontContent.Text(root, "UpdateTitle", ""));
            StandIn.Content.Set(dialog, "_bodyText", FrontContent.Text(root, "UpdateBody", ""));
            StandIn.Content.Set(dialog, "_latestVersionText", FrontContent.Text(root, "LatestVersion", ""));
            StandIn.Content.Set(dialog, "_currentVersionText", FrontContent.Text(root, "CurrentVersion", ""));
            StandIn.Content.Set(dialog, "_linkText", FrontContent.Text(root, "UpdateLink", ""));

            GameObject progress = FrontContent.Node(root, "UpdateProgress");
            StandIn.Content.Set(dialog, "_progressRoot", progress);
            StandIn.Content.Set(dialog, "_progressFill", FrontContent.Node(progress.transform, "Fill").GetComponent<RectTransform>());
            StandIn.Content.Set(dialog, "_statusText", FrontContent.Text(root, "UpdateStatus", ""));

            Button download = FrontContent.Button(root, "Download", "");
            StandIn.Content.Set(dialog, "_downloadButton", download);
            // GetComponent looks only at the button's own object, so the label is found only when
            // the TMP_Text sits on that object and not on a child.
            StandIn.Content.Set(dialog, "_downloadLabel", download.GetComponent<TMP_Text>());
            Button later = FrontContent.Button(root, "Later", "");
            StandIn.Content.Set(dialog, "_laterButton", later);
            StandIn.Content.Set(dialog, "_laterLabel", later.GetComponent<TMP_Text>());
            StandIn.Content.Set(dialog, "_selfUpdater", updater);
            // The handler is attached while building, so cancel presses reach OnCancel from then
            // on, whether or not the dialog is showing.
            StandIn.InputActions.Get("cancel").started += dialog.OnCancel;
            return dialog;
        }
    }
}
