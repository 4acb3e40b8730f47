using System;
using UnityEngine;
using UnityEngine.Purchasing;

// The paywall: offers the subscription with its free trial. It closes itself once the store reports the purchase;
// onClose runs whenever it closes.
public class TrialInappsWindow : BaseWindow
{
    private string m_place;

    protected override string WindowName
    {
        get { return "trialInappsWindow"; }
    }

    // place names the opener for the store and analytics; every caller passes false for the options, whose
    // meaning nothing here shows.
    public void Init(string place, Action onClose = null, params bool[] options)
    {
        m_place = place;
        OnClose += onClose;
    }

    public void SubscribeButtonClick()
    {
        AudioManager.Instance.PlayClick();
        IAPWrapper.Instance.BuyProduct(SubscriptionType.one_week_subscription, m_place, OnBought);
    }

    private void OnBought(bool success, SubscriptionType type, PurchaseFailureReason reason)
    {
        if (success && this != null)
        {
            WindowManager.Instance.CloseMe(this);
        }
    }
}
