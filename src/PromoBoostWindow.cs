/*
 * Shows a booster reward popup: the player picks bomb or lasso, then on collect the chosen icon
 * flies toward the matching scene button while shrinking. Init must run first; it sets both
 * counter labels, stores the amount and preselects the bomb. LassoOnClick and BombOnClick switch
 * two opposite flags and their pointers. Collect sets the target and starts the flight, which
 * Update drives each frame until the icon is near enough. It then grants the boosters, closes the
 * window and refreshes the banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromoBoostWindow : BaseWindow
{
    /// <summary>
    /// Init and both click handlers always set isBomb and isLasso to opposite values, so Update
    /// grants exactly one booster type.
    /// </summary>
    private bool isBomb;
    private bool isLasso;
    private bool isAnimated;

    [SerializeField] private GameObject _lassoActivePointer;
    [SerializeField] private GameObject _bombActivePointer;

    [SerializeField] private Transform targetForMoveBomb;
    [SerializeField] private Transform targetForMoveLasso;
    [SerializeField] private GameObject _rootForMove;
    private Transform targetForMove;
    private Vector3 targetPosition;
    
    [SerializeField] private GameObject _content;
 
    [SerializeField] private GameObject _backGround;

    private int _rewardedCount;

    [SerializeField] private Text rewardCountBomb;
    [SerializeField] private Text rewardCountLasso;

    /// <summary>
    /// SmoothDamp's rough time in seconds to reach targetPosition; lower values make the flight
    /// faster.
    /// </summary>
    public float smoothTime = 0.1F;
    public float smoothTimeScale = 2f;
    /// <summary>
    /// SmoothDamp's carried velocity state, updated by ref every frame of the flight.
    /// </summary>
    private Vector3 velocity = Vector3.zero;


    protected override string WindowName
    {
        get { return "PromoBoostWindow"; }
    }

    public void Init(int rewardedCount)
    {
        
        rewardCountBomb.text = "X" + rewardedCount;
        rewardCountLasso.text = "X" + rewardedCount;

        this._rewardedCount = rewardedCount;
        this._lassoActivePointer.SetActive(false);
        this._bombActivePointer.SetActive(true);
        this.isLasso = false;
        this.isBomb = true;
    }

    public void LassoOnClick()
    {
        this._lassoActivePointer.SetActive(true);
        this._bombActivePointer.SetActive(false);
        this.isLasso = true;
        this.isBomb = false;
    }

    public void BombOnClick()
    {
        this._lassoActivePointer.SetActive(false);
        this._bombActivePointer.SetActive(true);
        this.isLasso = false;
        this.isBomb = true;
    }

    public void Collect()
    {
        StartAnimation();
    }

    private void StartAnimation()
    {
        RectTransform rectTransform = this.GetComponent<RectTransform>();
        var corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        this.targetPosition = corners[0];
        this.targetForMove = isBomb ? targetForMoveBomb : targetForMoveLasso;

        if (this.isBomb)
        {
            // The target is the world position of a scene object looked up by name when Collect
            // runs.
            this.targetPosition = GameObject.Find("bomb_button").transform.position;
            this.targetForMoveLasso.gameObject.SetActive(false);
        }
        else
        {
            this.targetForMoveBomb.gameObject.SetActive(false);
            this.targetPosition = GameObject.Find("lasso_button").transform.position;
        }

        // Setting Transform.parent keeps the world position, so the flight starts where the icon
        // already was.
        this.targetForMove.transform.parent = this._rootForMove.transform;
        _content.SetActive(false);
        _backGround.SetActive(false);
        isAnimated = true;
    }

    private void Update()
    {
        if (isAnimated)
        {
            this.targetForMove.position =
                Vector3.SmoothDamp(this.targetForMove.position, this.targetPosition, ref velocity, smoothTime);
            // Lerp by smoothTimeScale * deltaTime shrinks the scale by roughly that fraction each
            // frame; at 60 fps with 2 that is about 3%.
            if (this.targetForMove.localScale.x > 0)
            {
                this.targetForMove.localScale =
                    Vector3.Lerp(this.targetForMove.localScale, Vector3.zero, this.smoothTimeScale * Time.deltaTime);
            }

            // Arrival means within 100 world units; isAnimated is cleared in this same block, so
            // the reward is granted once.
            if (Vector3.Distance(this.targetForMove.position, this.targetPosition) < 100)
            {
                if (this.isLasso)
                {
                    // Calls AddLasso once per rewarded unit, so a count of zero or less adds
                    // nothing.
                    for (int i = 0; i < this._rewardedCount; i++)
                    {
                        WorkbookModel.Instance.SpecBoostersModel.AddLasso();
                    }
                }
                if (this.isBomb)
                {
                    for (int i = 0; i < this._rewardedCount; i++)
                    {
                        WorkbookModel.Instance.SpecBoostersModel.AddBomb();
                    }
                    
                }

                this.targetForMove.gameObject.SetActive(false);
                this.isAnimated = false;
                
              
                WindowManager.Instance.CloseMe(this);
                AdsWrapper.Instance.UpdateBannerState();
            }
        }
    }

    /// <summary>
    /// An empty override, so a back press routed to this window does nothing.
    /// </summary>
    public override void BackButtonClick()
    {
    }
}
