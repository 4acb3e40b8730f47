/*
 * Builds the PromoBoostWindow's layout in code. Create makes the window, and SceneLoader adds a
 * background and a content node with lasso, bomb and collect buttons. It also adds the pointer,
 * icon, label and move-root nodes. The chained Set calls pass each node to the window under a
 * field name, and Open then shows the window and its result is returned.
 */
using UnityEngine;
using UnityEngine.UI;

// The window that the ads badge's reward opens.
public partial class WindowManager
{
    public PromoBoostWindow OpenPromoBoostWindow()
    {
        var window = Create<PromoBoostWindow>("PromoBoostWindow");
        Transform root = window.transform;
        GameObject background = SceneLoader.Add<Image>("Background", root).gameObject;
        // Sibling index 0 puts the background first under the root, so uGUI draws it behind the
        // content and behind every node added after it.
        background.transform.SetSiblingIndex(0);
        GameObject content = SceneLoader.Node("Content", root).gameObject;
        Button lasso = SceneLoader.TranslatedButton("LassoButton", content.transform, "lasso", window.LassoOnClick);
        Button bomb = SceneLoader.TranslatedButton("BombButton", content.transform, "bomb", window.BombOnClick);
        // PlaceButton gives each button a 200 height, so buttons at 300, 0 and -300 leave a 100
        // gap between neighbours.
        PlaceButton(lasso, 300f);
        PlaceButton(bomb, 0f);
        PlaceButton(SceneLoader.TranslatedButton("CollectButton", content.transform, "collect", window.Collect), -300f);
        // Each ActivePointer and Count label is made under its own button, so it moves with that
        // button; both counts start as empty text.
        window.Set("_lassoActivePointer", SceneLoader.Node("ActivePointer", lasso.transform).gameObject)
            .Set("_bombActivePointer", SceneLoader.Node("ActivePointer", bomb.transform).gameObject)
            .Set("targetForMoveLasso", SceneLoader.Node("LassoIcon", content.transform))
            .Set("targetForMoveBomb", SceneLoader.Node("BombIcon", content.transform))
            .Set("_rootForMove", SceneLoader.Node("RootForMove", root).gameObject)
            .Set("_content", content).Set("_backGround", background)
            .Set("rewardCountLasso", SceneLoader.Label("Count", lasso.transform, ""))
            .Set("rewardCountBomb", SceneLoader.Label("Count", bomb.transform, ""));
        return Open(window);
    }
}
