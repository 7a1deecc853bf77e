/*
 * Runs a loading screen that keeps one instance through a static field, zeroes a 2D light's
 * radius, then grows it over 0.7 seconds once a platform-dependent delay passes, plays a sound at
 * that moment, and switches to the main scene two seconds later while ads start caching.
 */
using UnityEngine;

public class LoadingScene : MyScene
{
    /// <summary>
    /// The first instance to wake claims this; any later duplicate destroys its game object.
    /// </summary>
    public static LoadingScene instance = null;

    private const int CLOUD_TYPES = 6;

    private const float DURATION = 0.7f;
    public GameObject ligthObj;
    private float elapsedTime = 0.0f;

    float beginDelay = 0.0f;

    protected override void Awake()
    {
        base.Awake();
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
        if (Utils.isIOS())
        {
            // This delay is zero on other platforms, so light and sound start at once.
            beginDelay = 4.0f;
        }
        else if (Utils.isAndroid())
        {
            beginDelay = 2.0f;
        }
        GameData.instance.bDeveloperMode = false; // developer mode setting
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        Utils.delayProcess(beginDelay, delegate ()
        {
            SoundManager.play("light");
        });
        DynamicLight2D.DynamicLight dynLight = ligthObj.GetComponent<DynamicLight2D.DynamicLight>();
        dynLight.LightRadius = 0.0f;
        // On iOS this is 6 seconds.
        float delay2 = beginDelay + 2.0f;
        Utils.delayProcess(delay2, delegate ()
        {
            GameManager.Instance.changeScene("MainScene");
        });

        ADManager.Instance.cacheStaticAD();
        ADManager.Instance.cacheVideoAD();
    }

    static Utils.MyCallback lr = null;
    static Utils.MyCallback lt = null;

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        float deltaTime = Time.deltaTime;

        elapsedTime = elapsedTime + deltaTime;
        if (elapsedTime > beginDelay)
        {
            // Progress is clamped to 1; for example, 0.35 s past the delay gives 0.5, so the
            // radius is 7.5.
            float duration = (elapsedTime - beginDelay) / DURATION;
            if (duration > 1.0f)
                duration = 1.0f;
            DynamicLight2D.DynamicLight dynLight = ligthObj.GetComponent<DynamicLight2D.DynamicLight>();
            dynLight.LightRadius = 15.0f * duration;
        }
    }

    protected override void testing()
    {
        base.testing();
    }
}
