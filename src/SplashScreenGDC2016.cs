/*
 * Runs the splash intro only when CurrentProgress is a multiple of 10; otherwise it hides the logo
 * and does nothing else. The first Update records the camera's resting pose, disables
 * CameraControl, moves the camera to startPosition and fades music in. MENU_SELECT starts the
 * intro: the logo fades out and voice and tape start, the camera eases back to its resting pose
 * and the music fades out. Control then returns to CameraControl and the object destroys itself
 * 13.5 s later.
 */
using System.Collections;
using UnityEngine;

public class SplashScreenGDC2016 : MonoBehaviour
{
    public GameObject startPosition;
    public GameObject cameraObject;
    public Renderer logoRenderer;
    public AudioSource musicSource;
    public AudioSource voiceSource;
    public AudioSource tapeSource;
    CameraControl cameraScript;
    Vector3 goalPos;
    Quaternion goalRot;
    bool setUp;
    bool ready;

	// Use this for initialization
	void Start ()
    {
        // For example, progress 20 runs the intro and progress 25 skips it.
        if(SceneHandler.CurrentProgress % 10f == 0f)
        {
            cameraScript = cameraObject.GetComponent<CameraControl>();
            ready = true;
        }
        else
        {
            logoRenderer.gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Setup runs in the first Update, not in Start, so the camera's resting position is read
		// after other scripts have placed it; the intro flies the camera back to goalPos and goalRot.
		if(ready && !setUp)
        {
            goalPos = cameraObject.transform.position;
            goalRot = cameraObject.transform.rotation;
            cameraScript.enabled = false;
            cameraObject.transform.position = startPosition.transform.position;
            cameraObject.transform.rotation = startPosition.transform.rotation;
            musicSource.Play();
            musicSource.volume = 0f;
            StartCoroutine(FadeInMusic());
            setUp = true;
        }

        // IntroCoroutine sets ready to false at once, so further presses do not start more intros.
        if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_SELECT) && ready)
        {
            StartCoroutine(IntroCoroutine());
        }
	}

    IEnumerator FadeInMusic()
    {
        // The fade starts 1 s after setup and lasts 1 s, since progress is elapsed seconds.
        float startTime = Time.time + 1f;

        while(true)
        {
            float progress = Mathf.Clamp01(Time.time - startTime);

            // Volume rises with the square of progress up to 0.3; for example, progress 0.5 gives
            // 0.075.
            musicSource.volume = progress * progress * 0.3f;

            if (progress >= 1f)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator IntroCoroutine()
    {
        ready = false;

        float startTime = Time.time;
        float moveStartTime = startTime + 6f;
        float musicFadeStartTime = Time.time + 11f;
        // Reading renderer.material gives the logo its own material instance, so only its alpha is
        // faded.
        Color startColor = logoRenderer.material.GetColor("_Color");
        bool voStarted = false;

        while(true)
        {
            float logoProgress = Mathf.Clamp01((Time.time - startTime) / 1.5f);
            float musicProgress = Mathf.Clamp01((Time.time - musicFadeStartTime) / 6f);
            float moveProgress = Mathf.Clamp01((Time.time - moveStartTime) / 11f);
            float moveSmoothProgress = TUtilities.SmoothStep(moveProgress);

            logoRenderer.material.SetColor("_Color", new Color(startColor.r, startColor.g, startColor.b, Mathf.Lerp(startColor.a, 0f, logoProgress)));

            // Between 11 s and 17 s the music falls from 0.3 to 0 along the square of the
            // remaining fraction.
            musicSource.volume = (1f - musicProgress) * (1f - musicProgress) * 0.3f;

            cameraScript.SetOrbitPoint(1f);
            cameraObject.transform.position = Vector3.Lerp(startPosition.transform.position, goalPos, moveSmoothProgress);
            cameraObject.transform.rotation = Quaternion.Slerp(startPosition.transform.rotation, goalRot, moveSmoothProgress);

            // The logo fade lasts 1.5 s, so voice and tape start at about 1.125 s.
            if(logoProgress >= 0.75f && !voStarted)
            {
                voiceSource.Play();
                tapeSource.Play();
                voStarted = true;
            }

            // The camera move runs from 6 s to 17 s, the same moment the music fade-out ends.
            if (moveSmoothProgress >= 1f)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // Re-enabled only once the camera has reached the resting pose read at setup.
        cameraScript.enabled = true;
        logoRenderer.gameObject.SetActive(false);

        yield return new WaitForSeconds(13.5f);

        Destroy(gameObject);
    }
}
