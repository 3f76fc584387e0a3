/*
 * Shows queued quest-clear texts one at a time. Any code can add strings to the static listText,
 * and Update starts a toast for the oldest one whenever no toast is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestToastUpdater : MonoBehaviour
{
    [SerializeField]
    private Transform transToastParent;

    //--------------------
    static public List<string> listText = new List<string>();
    private bool bShowToast;

    //--------------------
    // Function
    //--------------------
    private void Update()
    {
        if (listText.Count > 0)
        {
            if (bShowToast == true)
            {
                return;
            }

            StartCoroutine(routineToast(listText[0]));
            listText.RemoveAt(0);
        }
    }

    IEnumerator routineToast(string _szText)
    {
        bShowToast = true;

        //---------------
        // paticle
        //---------------
        GameObject objInfo = Instantiate((GameObject)Resources.Load("Prefabs/Ingame_new/quest_clear"), transToastParent);
        objInfo.GetComponent<Animator>().enabled = true;
        objInfo.GetComponent<QuestClear>().SetText(_szText);
        Destroy(objInfo.gameObject, objInfo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

        // bShowToast stays set for the animation length plus 0.1 seconds, so the next toast starts
        // just after this prefab is destroyed.
        yield return new WaitForSeconds(objInfo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length + 0.1f);

        bShowToast = false;
    }
}
