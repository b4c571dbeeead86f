using UnityEngine;
using System.Collections;
using UnityEngine.UI;



/// <summary>
/// Scrolls the content automatically in time with the background music.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class MusicAutoScroll : MonoBehaviour
{
    public ScrollRect scrollRect;

    //Must be set for the end of scrolling
    public AudioSource backgroundMusic;

    private Coroutine routine;

    /// <summary>
    /// The seconds before the music ends at which the scrolling reaches its end.
    /// </summary>
    public float endDelay = 5;

    /// <summary>
    /// The first phase covers 0..mainCreditsLength of the scroll range over this many seconds, e.g.
    /// 50 s for the top quarter when the length is 0.25.
    /// </summary>
    public float mainCreditsDuration = 50;
    public float mainCreditsLength = 0.25f;

    private void Awake()
    {
        //Autoassign if needed
        if (scrollRect == null)
        {
            scrollRect = GetComponent<ScrollRect>();
        }
    }

    /// <summary>
    /// Restarting on enable sets elapsed back to zero, so re-enabling starts the scroll and the
    /// music over from the top.
    /// </summary>
    private void OnEnable()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        routine = StartCoroutine(AutoScroller());


        // These unlocks and stats run on every enable, not once per playthrough.
        SaveManager.ReadSaveFile().UnlockItem(39);
        SaveManager.ReadSaveFile().UnlockItem(42);

        AchievementsAndStats.UpdateCollectibleProgress();
        AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.COMPLETE_STAGE5);
        AchievementsAndStats.SetStat(AchievementsAndStats.Stat.chapter_complete, 6);

    }

    private void OnDisable()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
    }


    private IEnumerator AutoScroller()
    {
        float elapsed = 0;

        backgroundMusic.Play();

        while (true)
        {
            float normal = elapsed / mainCreditsDuration;
            // Maps 0..1 onto 0..mainCreditsLength, so the first phase stops where the second phase
            // starts and the scroll does not jump.
            normal = normal.MapValue(0, 1, 0, mainCreditsLength);
            // verticalNormalizedPosition is 1 at the top, so it is inverted to scroll downward.
            scrollRect.verticalNormalizedPosition = (1 - normal);

            yield return new WaitForEndOfFrame();

            elapsed += Time.deltaTime;

            if (elapsed >= mainCreditsDuration)
                break;
        }

        while (true)
        {
            // The second phase runs on from the end of the first and reaches the bottom endDelay
            // seconds before the clip length, e.g. a 180 s clip with endDelay 5 bottoms out at
            // 175 s. It is timed from the music start, as the first phase is.
            float normal = (elapsed - mainCreditsDuration) / (backgroundMusic.clip.length - endDelay - mainCreditsDuration);
            // Clamped so the view holds at the bottom during the last endDelay seconds.
            if(normal > 1)
                normal = 1;

		    normal = normal.MapValue(0, 1, mainCreditsLength, 1);
            scrollRect.verticalNormalizedPosition = (1 - normal);
            yield return new WaitForEndOfFrame();

            elapsed += Time.deltaTime;

            // Leaves once elapsed passes the full clip length, when the music ends.
            if (elapsed > backgroundMusic.clip.length)
                break;
        }

        Menu.MenuType = Menu.MenuTypes.Main;
        SceneHandler.LoadSplashscreen(SaveManager.ReadSaveFile().Current);
    }




}
