/*
 * Runs a photo share window. SetCapture reads a snapshot from activeRenderTexture, blends the icon
 * sprite onto it and shows the result. The share button posts that image with the typed caption
 * through SPFacebook, logging in through FBLeaderboard first when needed. A successful post closes
 * the window and opens the success panel, while the posting handler is attached only while the
 * window is enabled.
 */
using Lorvizo.Social;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

public class GUIPhotoWindow : MonoBehaviour
{
	public Texture2D newTexture;
	public RenderTexture activeRenderTexture;
	public Button shareButton;
	public Button closeButton;
	public Button CloseSuccesBtn;
	public Button OkSuccesBtn;
	public GameObject goSucces;
	/// <summary>
	/// Holds the last composite so it is destroyed when a new capture replaces it.
	/// </summary>
	private Texture2D capturedTexture;



	public Image icoTexture;
	public RawImage renderTexture;
	public CustomInputField content;


	void Start()
	{
		closeButton.onClick.AddListener(() =>
			{
				gameObject.SetActive(false);
			});

		CloseSuccesBtn.onClick.AddListener(() => 
			{
				goSucces.SetActive(false);
			});

		OkSuccesBtn.onClick.AddListener(() =>
			{
				goSucces.SetActive(false);
			});

		shareButton.onClick.AddListener(() =>
			{
				if (FBLeaderboard.IsUserLoggedIn)
				{
					PostImage();
				}
				else
				{
					FBLeaderboard.LogIn();
					// Removing before adding leaves one handler however often share is pressed
					// before login completes.
					FBLeaderboard.OnUserLoggedIn -= OnUserLoggedIn;
					FBLeaderboard.OnUserLoggedIn += OnUserLoggedIn;
				}
			});
	}

	void OnEnable()
	{
		SPFacebook.OnPostingCompleteAction += OnCompete;
		// The caption is cleared each time the window opens.
		content.shouldHideMobileInput = true;
		content.text = string.Empty;
	}

	void OnDisable()
	{
		SPFacebook.OnPostingCompleteAction -= OnCompete;
	}

	void OnCompete (FB_PostResult obj)
	{
		// A failed post leaves the window open.
		if (obj.IsSucceeded)
		{
			goSucces.SetActive(true);
			gameObject.SetActive(false);

		}
	}

	void OnUserLoggedIn(bool obj)
	{
		// Unsubscribes itself so one login posts once; a failed login posts nothing.
		FBLeaderboard.OnUserLoggedIn -= OnUserLoggedIn;
		if (obj)
		{
			PostImage();
		}
	}

	void PostImage()
	{
		string storyContent = content.text;
		SPFacebook.Instance.PostImage( storyContent, newTexture);
	}

	public void SetCapture()
	{
		icoTexture.gameObject.SetActive(false);

		RectTransform renderrect = renderTexture.GetComponent<RectTransform>();
		RectTransform icorect = icoTexture.GetComponent<RectTransform>();

		// With centered pivots and a shared parent, this is the icon's top-left corner measured
		// from the render image's bottom-left corner, in UI units.
		Vector3 pos = icorect.anchoredPosition - new Vector2(icorect.rect.width / 2, -icorect.rect.height / 2) 
		              - renderrect.anchoredPosition + new Vector2(renderrect.rect.width / 2, renderrect.rect.height / 2);
		Debug.Log(pos + "  " + renderrect.rect.width);


		newTexture = new Texture2D(renderTexture.texture.width, renderTexture.texture.height, TextureFormat.ARGB32, false);

		// The offset is passed as fractions of the render image's size, e.g. (100, 150) in a 400
		// by 300 image gives (0.25, 0.5).
		CombineTextures(newTexture, renderTexture.texture as RenderTexture, icoTexture.sprite.texture, new Vector2(pos.x / renderrect.rect.width, 
		                           pos.y / renderrect.rect.height));
		renderTexture.texture = newTexture;
		if (capturedTexture != null)
		{
			Destroy(capturedTexture);
		}
		capturedTexture = newTexture;
	}



	void CombineTextures(Texture2D newTexture, RenderTexture Background, Texture2D Overlay, Vector2 coofs)
	{

		// The fractions are scaled by the room left beside the overlay: 0.25 and 0.5 on an 800 by
		// 600 texture with a 64-pixel overlay give pixel (184, 268).
		Vector2 pos = new Vector2(coofs.x * (newTexture.width - Overlay.width), 
		                          coofs.y * (newTexture.height - Overlay.height));

		// ReadPixels copies from whichever RenderTexture is active, so activeRenderTexture is made
		// active for the read and reset afterward.
		RenderTexture.active = activeRenderTexture;

		newTexture.ReadPixels(new Rect(0, 0, newTexture.width, newTexture.height), 0, 0);
		RenderTexture.active = null;
		newTexture.Apply();

		for (int j = 0; j < Overlay.height; j++)
		{
			for (int i = 0; i < Overlay.width; i++)
			{
				// Multiplying a Color by alpha scales all four channels, so the overlay's alpha
				// becomes a squared and the background is weighted by 1 minus that: red at a = 0.5
				// over opaque blue gives (0.5, 0, 0.75, 1).
				Color colorPixelIco = Overlay.GetPixel(i, j) * Overlay.GetPixel(i, j).a;
				{
					Color colorPixelActual = newTexture.GetPixel((int)(i + pos.x), (int)(j + pos.y)) * (1 - colorPixelIco.a);
					newTexture.SetPixel((int)(i + pos.x), (int)(j + pos.y), (colorPixelActual + colorPixelIco));
				}
			}
		}
		// Uploads the SetPixel changes so the displayed texture shows the blended icon.
		newTexture.Apply();
	}
}
