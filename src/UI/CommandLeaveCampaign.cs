using Campaigns;
using UnityEngine;

namespace UI
{
    // Leaving the campaign, back to the root menu behind a screen fade.
    // Nothing is asked first.
    public class CommandLeaveCampaign : MonoBehaviour
    {
        public void LeaveCampaign()
        {
            // The menu switch is handed to ScreenFade rather than run directly, so it happens as
            // part of the fade.
            ScreenFade.Play(() =>
            {
                CampaignSession.ShowRootMenu();
                return true;
            }, true, 0.2f, 0.2f);
        }
    }
}
