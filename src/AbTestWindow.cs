/*
 * Offers one locked picture through a rewarded video, which unlocks just its id, or through the
 * one-week subscription. A success closes the window; any other outcome leaves it open. Init must
 * come before the video button, as the reward callback reads the stored picture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

// The A/B offer for one locked picture: a rewarded video unlocks just this picture, or the subscription unlocks all.
public class AbTestWindow : BaseWindow
{
    private ImageInfo m_imageInfo;

    protected override string WindowName
    {
        get { return "abTestWindow"; }
    }

    public void Init(ImageInfo imageInfo)
    {
        m_imageInfo = imageInfo;
    }

    public void WatchVideoButtonClick()
    {
        AudioManager.Instance.PlayClick();
        CalroRexPluginWrapper.Instance.ShowRewardedVideo("image", rewarded =>
        {
            if (rewarded)
            {
                // Assigning the list back is what stores it and raises UnlockedImagesChanged.
                List<string> unlocked = AppData.UnlockedImages;
                unlocked.Add(m_imageInfo.Id);
                AppData.UnlockedImages = unlocked;
                Done();
            }
        });
    }

    public void SubscribeButtonClick()
    {
        AudioManager.Instance.PlayClick();
        IAPWrapper.Instance.BuyProduct(SubscriptionType.one_week_subscription, "image",
            (bool success, SubscriptionType type, PurchaseFailureReason reason) =>
            {
                if (success)
                {
                    Done();
                }
            });
    }

    private void Done()
    {
        // A destroyed window compares equal to null in Unity, so a callback that arrives late
        // doesn't try to close it.
        if (this != null)
        {
            WindowManager.Instance.CloseMe(this);
        }
    }
}
