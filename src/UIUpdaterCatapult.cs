/*
 * Updates the shot counter and turns the catapult image to follow the aiming guide each frame,
 * then squares it up while the game is in the clear-shot state. The Shot animator flag is set when
 * a bubble is fired and cleared when the next is ready, and the barrel sprites can be switched for
 * the super guide. A single instance is registered through InitInstance; any later duplicate
 * destroys its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIUpdaterCatapult : MonoBehaviour
{

    #region Static
    static private UIUpdaterCatapult s_Instance = null;

    static public UIUpdaterCatapult Instance
    {
        get
        {
            return s_Instance;
        }
    }

    static public bool IsInstance()
    {
        return (s_Instance) ? true : false;
    }

    public void InitInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    #endregion

    public Text textShootCount = null;
    
    public GameObject objCatapultImage = null;
    public GameObject objShootBubbleParent = null;

    public Sprite sprSuperGuideCannon00;
    public Sprite sprSuperGuideCannon01;
    public Sprite sprSuperGuideCannon02;

    public void Init()
    {
        // ShootBubbleAnimation uses this parent, so Init must run first.
        objShootBubbleParent = objCatapultImage.transform.Find("ShootBubbleParent").gameObject;
    }

    void Update()
    {
        // 슈팅 카운트 세팅.
        if (PlayerManager.Instance != null)
        {
            textShootCount.text = PlayerManager.Instance.GetShowCount().ToString();
        }

        if (Catapult.Instance != null && Catapult.Instance.GetDrawLine())
        {
            List<Vector3> listPosition = Catapult.Instance.GetListLinePosition();

            // Rotation is only updated when the guide line has at least two points.
            if (listPosition.Count >= 2)
            {
                // Subtracting 90 means a guide direction reading 90 degrees gives no rotation.
                float fTempDegree = MathHelper.MathDegree.Vector2ToDegree(Catapult.Instance.GetGuideNorDirection()) - 90f;

                objCatapultImage.transform.rotation = Quaternion.Euler(0f, 0f, fTempDegree);
            }
        }

        // Runs after the aiming update, so in the clear-shot state the zero rotation wins that
        // frame.
        if (GameManager.GetGameState() == GameManager.GameState.GameClearShoot)
        {
            objCatapultImage.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
    }

    public void ShootBubbleAnimation()
    {
        // The bubble being fired is moved under ShootBubbleParent before the Shot animation
        // starts.
        Catapult.Instance.GetCatapultBubble().transform.SetParent(objShootBubbleParent.transform);

        objCatapultImage.GetComponent<Animator>().SetBool("Shot", true);
    }

    public void ReadyBubbleAnimation()
    {
        objCatapultImage.GetComponent<Animator>().SetBool("Shot", false);
    }

    /// <summary>
    /// 슈퍼가이드 아이템 활성화되면 이 함수 요청함.
    /// </summary>
    /// <param name="_bSuperGuide"></param>
    public void CatapultChangeSuperGuide(bool _bSuperGuide)
    {
        // Replaces the three barrel sprites with the super-guide versions.
        objCatapultImage.transform.Find("cannon00").GetComponent<Image>().sprite = sprSuperGuideCannon00;
        objCatapultImage.transform.Find("cannon01").GetComponent<Image>().sprite = sprSuperGuideCannon01;
        objCatapultImage.transform.Find("cannon02").GetComponent<Image>().sprite = sprSuperGuideCannon02;
    }
}
