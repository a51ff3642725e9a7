/*
 * Shows a native ad in place of a normal panel on the main menu and refreshes it on a timer. Start
 * clears the texts and makes a first request; LateUpdate repeats the request every RequestInterval
 * seconds, and resuming from pause restarts the timer and requests at once. Each successful
 * callback swaps the visible root, frees the sprites built for the previous ad, fills the views
 * from the new ad and registers them with it. An error brings the normal panel back. GetSprite and
 * FitTextAndCheckCollider are helpers called only from inside that callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class UINativeAds : MonoBehaviour
{
    public GameObject normalRoot;
    public GameObject nativeAdsRoot;

    public Image adChoicesLogo;
    public Text headline;
    public RectTransform headlineTransform;
    public Text advertiser;
    public GameObject starRatingRoot;
    public Image starRating;
    public Image icon;
    public Image image;
    public GameObject callToActionRoot;
    public Text callToAction;

    private const float RequestInterval = 8.0f;
    private float m_ElapsedTime;
    private List<Sprite> m_Sprites = new List<Sprite>();     // 광고 응답으로 만든 스프라이트.

    private void Start()
    {
        normalRoot.SetActive(true);
        nativeAdsRoot.SetActive(false);
        headline.text = string.Empty;
        advertiser.text = string.Empty;
        callToAction.text = string.Empty;
        RequestNativeAds();
    }

    private void LateUpdate()
    {
        // Counts up every frame and is zeroed after each request, so requests repeat about every 8
        // seconds whether or not the last one succeeded.
        m_ElapsedTime += Time.deltaTime;
        if (m_ElapsedTime > RequestInterval)
        {
            RequestNativeAds();
            m_ElapsedTime = 0;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            // Zeroing the timer keeps LateUpdate from firing a second request right after this
            // one.
            m_ElapsedTime = 0;
            RequestNativeAds();
        }
    }

    public void RequestNativeAds()
    {
        SingletonMonoBehaviour<AdMobManager>.Instance.RequestNativeAd((error, nativeAd) =>
        {
            if (string.IsNullOrEmpty(error))
            {
                normalRoot.SetActive(false);
                nativeAdsRoot.SetActive(true);

                // Sprites from the previous ad are destroyed before new ones are made, so
                // m_Sprites only ever holds those of the ad on screen.
                for (int i = 0; i < m_Sprites.Count; ++i)
                {
                    Destroy(m_Sprites[i]);
                }
                m_Sprites.Clear();

                adChoicesLogo.sprite = GetSprite(nativeAd.GetAdChoicesLogoTexture());
                nativeAd.RegisterAdChoicesLogoGameObject(adChoicesLogo.gameObject);
                headline.text = nativeAd.GetHeadlineText();
                FitTextAndCheckCollider(headline);
                nativeAd.RegisterHeadlineTextGameObject(headline.gameObject);

                if (string.IsNullOrEmpty(nativeAd.GetAdvertiserText()) == false)
                {
                    advertiser.gameObject.SetActive(true);
                    advertiser.text = nativeAd.GetAdvertiserText();
                    FitTextAndCheckCollider(advertiser);
                    nativeAd.RegisterAdvertiserTextGameObject(advertiser.gameObject);
                }
                else
                {
                    advertiser.gameObject.SetActive(false);
                }

                if (nativeAd.GetIconTexture() != null)
                {
                    icon.gameObject.SetActive(true);
                    icon.sprite = GetSprite(nativeAd.GetIconTexture());
                    nativeAd.RegisterIconImageGameObject(icon.gameObject);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
                
                // A rating of zero or less hides the stars; otherwise it is scaled against five,
                // so 4.5 gives a fillAmount of 0.9.
                if(nativeAd.GetStarRating() > 0)
                {
                    starRatingRoot.SetActive(true);
                    starRating.fillAmount = (float)(nativeAd.GetStarRating() / 5d);
                }
                else
                {
                    starRatingRoot.SetActive(false);
                }

                callToAction.text = nativeAd.GetCallToActionText();
                nativeAd.RegisterCallToActionGameObject(callToActionRoot);
            }
            else
            {
                normalRoot.SetActive(true);
                nativeAdsRoot.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Wraps the whole texture with a centred pivot and records the sprite so the next successful
    /// ad can destroy it.
    /// </summary>
    private Sprite GetSprite(Texture2D texture)
    {
        Rect rect = new Rect(0.0f, 0.0f, texture.width, texture.height);
        Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
        m_Sprites.Add(sprite);
        return sprite;
    }

    /// <summary>
    /// Adds a BoxCollider if none exists and sizes it to the narrower of the drawn rect and the
    /// text's preferred width, keeping the existing y centre and z values. For example, a 300-wide
    /// rect with a preferred width of 180 gives size x 180 and centre x 90.
    /// </summary>
    private void FitTextAndCheckCollider(Text targetText)
    {
        RectTransform rect = targetText.GetComponent<RectTransform>();
        BoxCollider collider = targetText.GetComponent<BoxCollider>();
        if (collider == null)
        {
            collider = targetText.gameObject.AddComponent<BoxCollider>();
        }

        float width = targetText.GetPixelAdjustedRect().width;
        if (width >= targetText.preferredWidth)
        {
            width = targetText.preferredWidth;
        }
        float height = targetText.GetPixelAdjustedRect().height;
        collider.center = new Vector3(width / 2, collider.center.y, collider.center.z);
        collider.size = new Vector3(width, height, collider.size.z);
    }
}
