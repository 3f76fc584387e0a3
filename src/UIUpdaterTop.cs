/*
 * Shows the rescue count and score, and fills a score bar toward the third star's threshold. The
 * three star markers are placed along the bar in Init and lit in Update once the bar passes their
 * mark.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUpdaterTop : MonoBehaviour
{
    public Text textRescue;
    public Text textScore;

    public Image imgScoreBar;

    public RectTransform[] rectStar = new RectTransform[3];

    private float fMinX = -120f;
    private float fMaxX = 110f;

    private int[] nStarScore = new int[] { 1, 2, 3 };

    public void Init()
    {
        for (int i = 0; i < 3; i++)
        {
            nStarScore[i] = LevelData.GetStarScore(i);
            rectStar[i].transform.Find("Star").gameObject.SetActive(false);
        }

        // The x position is linear along a 230-unit track starting at -120. For example, with star
        // scores 1000, 2000 and 4000, star 0 sits at -62.5 and star 1 at -5.
        rectStar[0].localPosition = new Vector2(fMinX + ((float)nStarScore[0] / nStarScore[2] * (Mathf.Abs(fMinX) + Mathf.Abs(fMaxX))), rectStar[0].localPosition.y);
        rectStar[1].localPosition = new Vector2(fMinX + ((float)nStarScore[1] / nStarScore[2] * (Mathf.Abs(fMinX) + Mathf.Abs(fMaxX))), rectStar[1].localPosition.y);

        imgScoreBar.fillAmount = 0f;
    }

    void Update()
    {
        if (PlayerManager.Instance == null)
            return;

        textRescue.text = PlayerManager.Instance.GetRescueCount().ToString();
        textScore.text = ScoreManager.Instance.GetCurrentScore().ToString();

        float fTempFillAmount = (float)ScoreManager.Instance.GetCurrentScore() / nStarScore[2];

        // Scaling by 0.9 keeps the bar below the third star's 0.9 mark until the score reaches
        // that threshold, where the fill target jumps to 1. For example, 2000 of 4000 gives 0.45.
        fTempFillAmount *= 0.9f;

        if (ScoreManager.Instance.GetCurrentScore() >= nStarScore[2])
        {
            fTempFillAmount = 1f;
        }

        if (fTempFillAmount > imgScoreBar.fillAmount)
        {
            // The bar only rises, at 0.5 per second, clamped to the target.
            imgScoreBar.fillAmount += Time.deltaTime * 0.5f;
            if (fTempFillAmount < imgScoreBar.fillAmount)
            {
                imgScoreBar.fillAmount = fTempFillAmount;
            }
        }

        // A star lights when the bar passes its scaled ratio, and Update never turns it off again.
        if ((float)nStarScore[0] / nStarScore[2] * 0.9f < imgScoreBar.fillAmount)
        {
            rectStar[0].transform.Find("Star").gameObject.SetActive(true);
        }

        if ((float)nStarScore[1] / nStarScore[2] * 0.9f < imgScoreBar.fillAmount)
        {
            rectStar[1].transform.Find("Star").gameObject.SetActive(true);
        }

        if (0.9f < imgScoreBar.fillAmount)
        {
            rectStar[2].transform.Find("Star").gameObject.SetActive(true);
        }
    }
}
