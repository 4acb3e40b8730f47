/*
 * Tints the attached graphic by ad state. Once an A/B test group is assigned, and again after each
 * purchase event, it picks m_colorNoBanner when IAPWrapper reports NoAds and m_colorWithBanner
 * otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MaskableGraphic))]
public class ChangeColorDependsOnAds : MonoBehaviour
{
    [SerializeField]
    [EditorName("Цвет при отключенных баннерах")]
    private Color m_colorWithBanner;

    [SerializeField]
    [EditorName("Цвет при включенных баннерах")]
    private Color m_colorNoBanner;

    private MaskableGraphic m_maskableGraphic;

    private void Awake()
    {
        m_maskableGraphic = GetComponent<MaskableGraphic>();
        
        StartCoroutine(InitCoroutine());

        IAPWrapper.Instance.OnPurchase += OnPurchaseHandler;
    }

    private IEnumerator InitCoroutine()
    {
        // Waits at least one frame, then polls every frame for a group, since UpdateVisibility
        // does nothing until one exists.
        yield return null;
        while (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.None)
        {
            yield return null;
        }
        UpdateVisibility();
    }

    private void OnPurchaseHandler(bool success, SubscriptionType type)
    {
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.None)
        {
            return;
        }
        m_maskableGraphic.color = IAPWrapper.Instance.NoAds ? m_colorNoBanner : m_colorWithBanner;
    }

    private void OnDestroy()
    {
        // The null check skips unsubscribing when no instance exists at destroy time.
        if (IAPWrapper.Instance != null)
        {
            IAPWrapper.Instance.OnPurchase -= OnPurchaseHandler;
        }
    }
}
